/*
 * Keeps a view model over a device tree that lives in the shared AppContext singleton's TC object,
 * and lets callers find nodes by long ID and change their flags. Devices holds what TC.Devices
 * returned, and ReCreate rebuilds that tree for treeCode. Assigning SelectedItem raises
 * SelectItem_ with a display name and SelectedItem_Changed with a node ID. For a Device or Node2
 * that ID comes from a node further down. Lookups come in two kinds: fixed-depth nested loops over
 * _Devices (Find, FindAndSet*) and unlimited recursive descent over TC.Devices (Find_1,
 * TreeTravel*). The *Buble methods move HasChanged or HasError up through Prev. Setting marks each
 * ancestor that allows the flag. Clearing removes a parent's flag only when none of its other
 * children still has it set.
 */
using CommandSample;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using Termostat.Tree;
using Termostat.units;
using Unversal.Interfaces;
using UEventPools;
using DalriLin.Common;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Tree
{
    /// <summary>
    /// Setters notify through BaseModel's OnPropertyChanged with lambda selectors. The SelectedItem
    /// notification is raised only when a Sheet1 is selected.
    /// </summary>
    public class DevTreeModel : BaseModel
    {

        /// <summary>
        /// Passed to TC.ReCreate when the tree is rebuilt. The parameterless constructor sets it to
        /// 0xB100, and the other constructor takes it from the caller.
        /// </summary>
        public int treeCode { get; set; }
        /// <summary>
        /// Devices gets whatever TC.Devices returns at this moment. It is not read again until
        /// ReCreate runs.
        /// </summary>
        public DevTreeModel()
        {
            Devices = new ObservableCollection<Device>();
            Devices = Singleton<AppContext>.Instance.TC.Devices;
            point = 0;
            treeCode = 0xB100;
            _SelectedItem = new object();
            _SelectedItem = null;
            // Both flags are set through their properties, so IsnBlock, IsBlock and ISnBlocks all
            // raise change notifications during construction.
            IsnBlock = true;
            ISnBlocks = true;
        }

        /// <summary>
        /// _IsnBlock backs both IsnBlock and its negation IsBlock. _ISnBlocks is separate and has
        /// no paired inverse.
        /// </summary>
        bool _IsnBlock;
        bool _ISnBlocks;

        public bool IsnBlock
        {
            get
            {
                return _IsnBlock;
            }
            set
            {
                _IsnBlock = value;
                OnPropertyChanged(() => IsnBlock);
                OnPropertyChanged(() => IsBlock);
            }
        }


        /// <summary>
        /// Inverse view of _IsnBlock: writing IsBlock = true stores false. Both property names are
        /// notified, so bindings to either one stay in step.
        /// </summary>
        public bool IsBlock
        {
            get
            {
                return !_IsnBlock;
            }
            set
            {
                _IsnBlock = !value;
                OnPropertyChanged(() => IsBlock);
                OnPropertyChanged(() => IsnBlock);
            }
        }

        public bool ISnBlocks
        {
            get
            {
                return _ISnBlocks;
            }
            set
            {
                _ISnBlocks = value;
                OnPropertyChanged(() => ISnBlocks);
            }
        }

        /// <summary>
        /// Same as the parameterless constructor except that treeCode comes from the caller.
        /// Nothing here reads treeCode, so assigning it before Devices has no effect on the result.
        /// </summary>
        public DevTreeModel(int _treeCode)
        {
            Devices = new ObservableCollection<Device>();
            treeCode = _treeCode;
            Devices = Singleton<AppContext>.Instance.TC.Devices;
            point = 0;
            _SelectedItem = new object();
            _SelectedItem = null;
            IsnBlock = true;
            ISnBlocks = true;
        }

        /// <summary>
        /// TC.ReCreate must run before Devices is read again, or Devices would keep the tree from
        /// before the rebuild. Assigning through the property raises the Devices notification.
        /// </summary>
        public void ReCreate()
        {
            Singleton<AppContext>.Instance.TC.ReCreate(treeCode);
            Devices = Singleton<AppContext>.Instance.TC.Devices;
        }

        /// <summary>
        /// Raised from the SelectedItem setter with an ElementEventArgs built from a node ID.
        /// </summary>
        public delegate void SelectedItemChangedHandler(object sender, ElementEventArgs eventArgs);
        public event SelectedItemChangedHandler SelectedItem_Changed;

        /// <summary>
        /// Raised from the SelectedItem setter with an ElementEventArgs built from the
        /// SelectedItemName text.
        /// </summary>
        public delegate void SelectItemHandler(object sender, ElementEventArgs eventArgs);
        public event SelectItemHandler SelectItem_;

        /// <summary>
        /// Holds a Device, Node2, Sheet1 or any other object given to the setter. The constructors
        /// leave it null.
        /// </summary>
        protected object _SelectedItem;
        public int point;

        //объекты дерева
        protected ObservableCollection<Device> _Devices;

            
        /// <summary>
        /// The setter stores the value first and then branches on its runtime type. A value that is
        /// none of Device, Node2 or Sheet1, including null, is stored without raising any event.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            set
            {
                _SelectedItem = value;

                // Device branch: it sends SelectItem_ with the current SelectedItemName, which
                // this branch does not change. It then reports an ID from one level down, or from
                // two levels down if there is one. For a device whose first child 0x10 has
                // children 0x11 and 0x12, SelectedItem_Changed carries 0x11. For a childless 0x10
                // it carries 0x10.
                if (_SelectedItem is Device)
                {
                    Device dev = _SelectedItem as Device;
                    SelectItem_?.Invoke(this, new ElementEventArgs(SelectedItemName));
                    // A device with no children returns here, so only SelectItem_ fires. The
                    // FirstOrDefault null check then covers a null first element.
                    if (dev.Childrens.Count == 0)
                        return;

                    TreeNode node2 = dev.Childrens.FirstOrDefault();
                    if (node2 == null)
                        return;

                    if (node2.Childrens.Count == 0)
                        SelectedItem_Changed?.Invoke(this, new ElementEventArgs(node2.ID));
                    else
                    {
                        // An exception from First() or from any SelectedItem_Changed handler is
                        // caught and dropped, so the setter still returns normally.
                        try
                        {
                            SelectedItem_Changed?.Invoke(this, new ElementEventArgs(node2.Childrens.First().ID));
                        }
                        catch { }
                    }
                    return;
                }
                // Node2 branch: it rebuilds SelectedItemName before sending SelectItem_, then
                // reports either its own ID or its first child's ID in the same way as the Device
                // branch.
                if (_SelectedItem is Node2)
                {
                    Node2 node2 = _SelectedItem as Node2;

                    // Prev must be non-null here. With parent "Dev", name "In" and ID 0x1F, the
                    // name is "Dev In 1F", because {2:X} prints the ID as uppercase hex without a
                    // prefix.
                    SelectedItemName = string.Format("{0} {1} {2:X}", node2.Prev.Name, node2.Name, node2.ID);
                    SelectItem_?.Invoke(this, new ElementEventArgs(SelectedItemName));


                    if (node2.Childrens.Count == 0)
                        SelectedItem_Changed?.Invoke(this, new ElementEventArgs(node2.ID));
                    else
                    {
                        try
                        {
                            SelectedItem_Changed?.Invoke(this, new ElementEventArgs(node2.Childrens.First().ID));
                        }
                        catch { }
                     }
                    return;
                }
                // Sheet1 branch: the name needs both a parent and a grandparent.
                // SelectedItem_Changed carries the sheet's own ID and is raised before
                // SelectItem_, which is the reverse of the other branches.
                if (_SelectedItem is Sheet1)
                {
                    Sheet1 Sheet1 = _SelectedItem as Sheet1;
                    SelectedItemName = string.Format("{0} {1} {2} {3:X}", Sheet1.Prev.Prev.Name, Sheet1.Prev.Name, Sheet1.Name, Sheet1.ID);
                        SelectedItem_Changed?.Invoke(this, new ElementEventArgs(Sheet1.ID));
                    SelectItem_?.Invoke(this, new ElementEventArgs(SelectedItemName));

                    OnPropertyChanged(() => SelectedItem);
                }

            }
        }

        /// <summary>
        /// Fixed-depth search that starts at the devices' direct children and goes at most four
        /// levels down. Devices themselves are never matched. A level-1 match is cast to Node2 and
        /// deeper matches to Sheet1, so a node of another type with the wanted ID throws
        /// InvalidCastException. The search stops at the first ID match even when CanError blocks
        /// the change.
        /// </summary>
        internal void FindAndSetErr(long v1, bool v2)
        {
            foreach (var device in _Devices)
            {
                foreach (var n in device.Childrens)
                {
                    if (n.ID == v1)
                    {
                        if (((Node2)n).CanError)
                            ((Node2)n).HasError = v2;
                        return;
                    }
                    foreach (var n2 in n.Childrens)
                    {
                        if (n2.ID == v1)
                        {
                            if (((Sheet1)n2).CanError)
                                ((Sheet1)n2).HasError = v2;
                            return;
                        }
                        if (n2.Childrens != null)
                        {
                            foreach (var n3 in n2.Childrens)
                            {
                                if (n3.ID == v1)
                                {
                                    if (((Sheet1)n3).CanError)
                                        ((Sheet1)n3).HasError = v2;
                                    return;
                                }
                                if (n3.Childrens != null)
                                {
                                    foreach (var node in n3.Childrens)
                                    {
                                        if (node.ID == v1)
                                        {
                                            if (((Sheet1)node).CanError)
                                                ((Sheet1)node).HasError = v2;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same traversal shape as FindAndSetErr, except that devices are checked too. IsExpanded
        /// is set with no Can* guard.
        /// </summary>
        internal void FindAndSetEx(long v1, bool v2)
        {
            foreach (var device in _Devices)
            {
                if (device.ID == v1)
                {
                    (device).IsExpanded = v2;
                    return;
                }
                foreach (var n in device.Childrens)
                {
                    if (n.ID == v1)
                    {
                        ((Node2)n).IsExpanded = v2;
                        return;
                    }
                    foreach (var n2 in n.Childrens)
                    {
                        if (n2.ID == v1)
                        {
                            ((Sheet1)n2).IsExpanded = v2;
                            return;
                        }
                        if (n2.Childrens != null)
                        {
                            foreach (var n3 in n2.Childrens)
                            {
                                if (n3.ID == v1)
                                {
                                    ((Sheet1)n3).IsExpanded = v2;
                                    return;
                                }
                                if(n3.Childrens != null)
                                {
                                    foreach (var node in n3.Childrens)
                                    {
                                        if (node.ID == v1)
                                        {
                                            ((Sheet1)node).IsExpanded = v2;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes each descendant's ID as " 0x" plus hex to the console, depth first. Every return
        /// path gives null, so the subtree is always walked to the end and the result is always
        /// null.
        /// </summary>
        internal object TreeTravel(TreeNode treeNode)
        {
            foreach (TreeNode child in treeNode.Childrens)
            {
                Console.WriteLine(string.Format(" 0x{0:X}", child.ID));

                if (child.Childrens != null)
                {
                    object find = TreeTravel(child);
                    if (find != null)
                        return find;
                }
            }
            return null;
        }


        /// <summary>
        /// Resets HasError and HasChanged on every device in TC.Devices and on all descendants
        /// reachable through non-null Childrens. Nodes whose CanError or CanChanged is false keep
        /// those flags.
        /// </summary>
        internal object TreeTravel_2()
        {
            foreach (var device in Singleton<AppContext>.Instance.TC.Devices)
            {
                if (device.CanError)
                    device.HasError = false;
                if (device.CanChanged)
                    device.HasChanged = false;
                    
                object find = TreeTravel__2(device);
            }
            return null;
        }

        /// <summary>
        /// Recursive helper for TreeTravel_2. It clears the children of treeNode but not treeNode
        /// itself, so the caller handles the device.
        /// </summary>
        internal object TreeTravel__2(TreeNode treeNode)
        {
            foreach (TreeNode child in treeNode.Childrens)
            {
                if (child.CanError)
                    child.HasError = false;
                if (child.CanChanged)
                    child.HasChanged = false;
                    

                if (child.Childrens != null)
                {
                    object find = TreeTravel__2(child);
                    if (find != null)
                        return find;
                }
            }
            return null;
        }

        /// <summary>
        /// key picks the flag: 0 sets HasError (when CanError is true), 1 sets HasChanged (when
        /// CanChanged is true), 2 sets IsExpanded with no guard. Any other key only logs. Each
        /// node's ID is checked with List.Contains, so the cost grows with the number of nodes
        /// times the list length.
        /// </summary>
        internal object TreeTravel_one(List<long> Idlist, bool value, int key)
        {
            foreach (var device in Singleton<AppContext>.Instance.TC.Devices)
            {
                Console.WriteLine(string.Format("0x{0:X}", device.ID));
                switch (key)
                {
                    case 0:
                        if (Idlist.Contains(device.ID))
                        {
                            if ((device).CanError)
                                device.HasError = value;
                        }
                        break;
                    case 1:
                        if (Idlist.Contains(device.ID))
                        {
                            if (device.CanChanged)
                                device.HasChanged = value;
                        }
                        break;
                    case 2:
                        if (Idlist.Contains((device).ID))
                        {
                            (device).IsExpanded = value;
                        }
                        break;
                }

                // The recursive overload does the descendants. Its result is always null and is
                // not used.
                object find = TreeTravel(device, Idlist, value, key);
            }
            return null;
        }

        /// <summary>
        /// Recursive counterpart of TreeTravel_one for the descendants of treeNode. Child IDs are
        /// logged with a leading space, device IDs without one.
        /// </summary>
        internal object TreeTravel(TreeNode treeNode, List<long> Idlist, bool value, int key)
        {
            foreach (TreeNode child in treeNode.Childrens)
            {
                Console.WriteLine(string.Format(" 0x{0:X}", child.ID));
                switch (key)
                {
                    case 0:
                        if (Idlist.Contains(child.ID))
                        {
                            if ((child).CanError)
                                child.HasError = value;
                        }
                        break;
                    case 1:
                        if (Idlist.Contains(child.ID))
                        {
                            if (child.CanChanged)
                                child.HasChanged = value;
                        }
                        break;
                    case 2:
                        if (Idlist.Contains(child.ID))
                        {
                            (child).IsExpanded = value;
                        }
                        break;
                }

                if (child.Childrens != null)
                {
                    object find = TreeTravel(child, Idlist, value, key);
                    if (find != null)
                        return find;
                }
            }
            return null;
        }

        /// <summary>
        /// Same key meanings as TreeTravel_one, but with two ID lists. Idlist is applied first and
        /// Idlist_2 second, so an ID in both lists ends with value_2. For key 0 with ID 5 in both
        /// lists, value true and value_2 false, HasError ends false.
        /// </summary>
        internal object TreeTravel_1(List<long> Idlist, bool value,
                                     List<long> Idlist_2, bool value_2, int key)
        {
            foreach (var device in Singleton<AppContext>.Instance.TC.Devices)
            {
                switch (key)
                {
                    case 0:
                        if (Idlist.Contains(device.ID))
                        {
                            if ((device).CanError)
                                device.HasError = value;
                        }
                        if (Idlist_2.Contains(device.ID))
                        {
                            if ((device).CanError)
                                device.HasError = value_2;
                        }
                        break;
                    case 1:
                        if (Idlist.Contains(device.ID))
                        {
                            if (device.CanChanged)
                                device.HasChanged = value;
                        }
                        if (Idlist_2.Contains(device.ID))
                        {
                            if ((device).CanChanged)
                                device.HasChanged = value_2;
                        }
                        break;
                    case 2:
                        if (Idlist.Contains(device.ID))
                        {
                            (device).IsExpanded = value;
                        }
                        if (Idlist_2.Contains((device).ID))
                        {
                            (device).IsExpanded = value_2;
                        }
                        break;
                }

                object find = TreeTravel(device, Idlist, value, Idlist_2, value_2, key);
            }
            return null;
        }

        /// <summary>
        /// Recursive counterpart of TreeTravel_1 with the same two-list order. It returns null on
        /// every path.
        /// </summary>
        internal object TreeTravel(TreeNode treeNode, List<long> Idlist, bool value,
                                        List<long> Idlist_2, bool value_2, int key)
        {
            foreach (TreeNode child in treeNode.Childrens)
            {
                switch (key)
                {
                    case 0:
                        if (Idlist.Contains(child.ID))
                        {
                            if ((child).CanError)
                                child.HasError = value;
                        }
                        if (Idlist_2.Contains(child.ID))
                        {
                            if ((child).CanError)
                                child.HasError = value_2;
                        }
                        break;
                    case 1:
                        if (Idlist.Contains(child.ID))
                        {
                            if (child.CanChanged)
                                child.HasChanged = value;
                        }
                        if (Idlist_2.Contains(child.ID))
                        {
                            if ((child).CanChanged)
                                child.HasChanged = value_2;
                        }
                        break;
                    case 2:
                        if (Idlist.Contains(child.ID))
                        {
                            (child).IsExpanded = value;
                        }
                        if (Idlist_2.Contains((child).ID))
                        {
                            (child).IsExpanded = value_2;
                        }
                        break;
                }

                if (child.Childrens != null)
                {
                    object find = TreeTravel(child, Idlist, value, Idlist_2, value_2, key);
                    if (find != null)
                        return find;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first pre-order search over TC.Devices with no depth limit. Each device is
        /// checked, then its whole subtree, before the next device. If an ID appears more than
        /// once, the first node in that order is returned. Null means not found.
        /// </summary>
        internal object Find_1(long v1)
        {
            foreach (var device in Singleton<AppContext>.Instance.TC.Devices)
            {
                if (device.ID == v1)
                {
                    return device;
                }

                object find = Find1(v1, device);
                if(find != null)
                    return find;
            }
            return null;
        }

        /// <summary>
        /// Checks only the descendants of treeNode, not treeNode itself. Subtrees with null
        /// Childrens are skipped.
        /// </summary>
        internal object Find1(long v1, TreeNode treeNode)
        {
            foreach (TreeNode child in treeNode.Childrens)
            {
                if (child.ID == v1)
                {
                    return child;
                }

                if (child.Childrens != null)
                {
                    object find = Find1(v1, child);
                    if (find != null)
                        return find;
                }
            }
            return null;
        }

        /// <summary>
        /// The found node is cast to Sheet1, so an ID that belongs to another node type throws
        /// InvalidCastException. The result is null whether or not the node was found.
        /// </summary>
        public object SetShemNum(long id, string value)
        {
            object findNode = Find_1(id);
            if (findNode != null)
            {
                ((Sheet1)findNode).Shema = value;
            }
            return null;
        }

        /// <summary>
        /// Sets the work mode on the device with ID 160 and then on every sheet below it.
        /// </summary>
        public object SETWorkMode(uint value)
        {
            // The node with ID 160 must exist. If it is missing, the cast passes null through, and
            // the recursive overload reads Childrens from its argument. If the node is a TreeNode
            // but not a Device, its own WorkMode is left alone while its sheets below are still
            // updated.
            object findNode = Find_1(160);
            if (findNode is Device)
            {
                ((Device)findNode).WorkMode = value;
            }
            SETWorkMode(value, (TreeNode)findNode);
            return null;
        }

        /// <summary>
        /// Walks the whole subtree and sets WorkMode only on Sheet1 nodes. Nodes of other types are
        /// traversed but left unchanged, and treeNode itself is not touched.
        /// </summary>
        public void SETWorkMode(uint value, TreeNode treeNode)
        {

            foreach (TreeNode child in treeNode.Childrens)
            {
                if (child is Sheet1)
                {
                    ((Sheet1)child).WorkMode = value;
                }

                if (child.Childrens != null)
                {
                    SETWorkMode(value, child);
                }

            }
        }

        /// <summary>
        /// Assigning through the SelectedItem property rather than the field, so the selection
        /// events fire before IsSelected is set. An unknown ID leaves the selection unchanged.
        /// </summary>
        public object SET_Select(long id)
        {
            object findNode = Find_1(id);
            if (findNode != null)
            {
                SelectedItem = findNode;
                ((TreeNode)SelectedItem).IsSelected = true;
            }
            return null;
        }

        /// <summary>
        /// Assumes node 0xA0B0 exists and is a Node2.
        /// </summary>
        public object SET_canSave(bool value)
        {
            object findNode = Find_1(0xA0B0);
            ((Node2)findNode).canSave = value;
            return null;
        }

        /// <summary>
        /// Clears the node's own flag, then asks the parent chain to clear theirs, passing this ID
        /// so the parent leaves it out when checking its children. Example: leaf L under S under N
        /// under device 160, with no other changed children. S, N and the device are all cleared,
        /// and the recursion returns the device. The device then matches the 160 check below.
        /// </summary>
        public object ClearHasCHBuble(long ID)
        {
            object find = Find_1(ID);
            if (find == null)
                return null;

            if (((TreeNode)find).CanChanged)
                ((TreeNode)find).HasChanged = false;

            TreeNode treeNode = find as TreeNode;
            if (treeNode.Prev != null)
            {
                object find2 = ClearHasCHBuble((TreeNode)treeNode.Prev, ID);
                // The result is null on every path. The only further effect is clearing HasChanged
                // again on a returned node whose ID is 160.
                if (find2 == null)
                    return find2;
                if (((TreeNode)find2).ID == 160)
                    if (((TreeNode)find2).CanChanged)
                        ((TreeNode)find2).HasChanged = false;
            }
            return null;
        }

        //поиск изменившихся данных и удаление уведомления
        public object ClearHasCHBuble(TreeNode treeNode, long id)
        {
            if (treeNode == null)
                return treeNode;

            int count = treeNode.Childrens.Count(it => it.ID != id && it.HasChanged == true);
            if (count > 0)
                return null;

            if (treeNode.CanChanged)
                treeNode.HasChanged = false;

            if (treeNode.Prev != null)
                return ClearHasCHBuble((TreeNode)treeNode.Prev, treeNode.ID);
            return treeNode;
        }

        /// <summary>
        /// Returns the found node, or null if the ID is not found. A found node that is not a Node2
        /// throws on the cast. SetCommand_SetSettings and SetCommand_Print follow the same pattern.
        /// </summary>
        public object SetCommand_GetSettings(long ID, DelegateCommand DC)
        {
            object find = Find_1(ID);
            if (find != null)
                ((Node2)find).GetSettingsCommand = DC;
            return find;
        }

        public object SetCommand_SetSettings(long ID, DelegateCommand DC)
        {
            object find = Find_1(ID);
            if (find != null)
                ((Node2)find).SetSettingsCommand = DC;
            return find;
        }

        public object SetCommand_Print(long ID, DelegateCommand DC)
        {
            object find = Find_1(ID);
            if (find != null)
                ((Node2)find).PrintSettingsCommand = DC;
            return find;
        }

        /// <summary>
        /// Looks the ID up with Find_1 and marks that node and its ancestors. An unknown ID has no
        /// effect and gives null.
        /// </summary>
        public object SETHasCHBuble(long ID)
        {
            object find = Find_1(ID);
            object Has = SETHasCHBuble(find);
            return Has;
        }

        /// <summary>
        /// Sets HasChanged on this node and then on each ancestor through Prev. A node whose
        /// CanChanged is false is skipped but still passed through, so ancestors above it are still
        /// marked. It returns null on every path.
        /// </summary>
        public object SETHasCHBuble(object find)
        {
            if (find == null)
                return null;

            if (((TreeNode)find).CanChanged)
                ((TreeNode)find).HasChanged = true;

            TreeNode treeNode = find as TreeNode;
            if (treeNode.Prev != null)
            {
                SETHasCHBuble((object)treeNode.Prev);
            }
            return null;
        }

        public object SETHasERBuble(long ID)
        {
            object find = Find_1(ID);
            object Has = SETHasERBuble(find);
            return Has;
        }

        /// <summary>
        /// Error counterpart of SETHasCHBuble(object): HasError is set on this node and each
        /// ancestor whose CanError is true.
        /// </summary>
        public object SETHasERBuble(object find)
        {
            if (find == null)
                return null;

            if (((TreeNode)find).CanError)
                ((TreeNode)find).HasError = true;

            TreeNode treeNode = find as TreeNode;
            if (treeNode.Prev != null)
            {
                SETHasERBuble((object)treeNode.Prev);
            }
            return null;
        }

        /// <summary>
        /// Error counterpart of the single-ID ClearHasCHBuble. The parent chain is cleared only up
        /// to the first parent that still has another child with HasError set.
        /// </summary>
        public object ClearHasERBuble(long ID)
        {
            object find = Find_1(ID);
            if (find == null)
                return null;

            if (((TreeNode)find).CanError)
                ((TreeNode)find).HasError = false;

            TreeNode treeNode = find as TreeNode;
            if (treeNode.Prev != null)
            {
                object find2 = ClearHasERBuble((TreeNode)treeNode.Prev, ID);
                if (find2 == null)
                    return find2;
                if (((TreeNode)find2).ID == 160)
                    if (((TreeNode)find2).CanError)
                        ((TreeNode)find2).HasError = false;
            }
            return null;
        }


        //поиск ошибок и снятие признака ошибки узла дерева
        public object ClearHasERBuble(TreeNode treeNode, long id)
        {
            if (treeNode == null)
                return treeNode;

            int count = treeNode.Childrens.Count(it => it.ID != id && it.HasError == true);
            if (count > 0)
                return null;

            if (treeNode.CanError)
                treeNode.HasError = false;

            if (treeNode.Prev != null)
                return ClearHasERBuble((TreeNode)treeNode.Prev, treeNode.ID);
            return treeNode;
        }

        /// <summary>
        /// Fixed-depth lookup over _Devices that reaches at most four levels below a device. Nodes
        /// deeper than that are not found, even though Find_1 would find them. The first two levels
        /// assume Childrens is non-null.
        /// </summary>
        internal object Find(long v1)
        {
            foreach (var device in _Devices)
            {
                if (device.ID == v1)
                {
                    return device;
                }
                foreach (var n in device.Childrens)
                {
                    if (n.ID == v1)
                    {
                        return n;
                    }
                    foreach (var n2 in n.Childrens)
                    {
                        if (n2.ID == v1)
                        {
                            return n2;
                        }
                        if (n2.Childrens != null)
                        {
                            foreach (var n3 in n2.Childrens)
                            {
                                if (n3.ID == v1)
                                {
                                    return n3;
                                }
                                if (n3.Childrens != null)
                                {
                                    foreach (var node in n3.Childrens)
                                    {
                                        if (node.ID == v1)
                                        {
                                            return node;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matching starts two levels below a device, so neither a device nor its direct children
        /// can match. A matched node is cast to Sheet1 before CanChanged is checked.
        /// </summary>
        internal void FindAndSetChange(long v1, bool v2)
        {
            foreach (var device in _Devices)
            {
                foreach (var n in device.Childrens)
                {
                    foreach (var n2 in n.Childrens)
                    {
                        if (n2.ID == v1)
                        {
                            if (((Sheet1)n2).CanChanged)
                                ((Sheet1)n2).HasChanged = v2;
                            return;
                        }
                        if (n2.Childrens != null)
                        {
                            foreach (var n3 in n2.Childrens)
                            {
                                if (n3.ID == v1)
                                {
                                    if (((Sheet1)n3).CanChanged)
                                        ((Sheet1)n3).HasChanged = v2;
                                    return;
                                }
                                if (n3.Childrens != null)
                                {
                                    foreach (var node in n3.Childrens)
                                    {
                                        if (node.ID == v1)
                                        {
                                            if (((Sheet1)node).CanChanged)
                                                ((Sheet1)node).HasChanged = v2;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The uint ID is widened to compare with the long IDs. A match among a device's direct
        /// children returns without changing anything. Devices and level-2 nodes are changed only
        /// when CanHidden is true. Level 3 is reached through a Sheet1 cast, and nothing deeper is
        /// searched.
        /// </summary>
        internal void FindAndSetVisbile(uint v1, bool v2)
        {
            foreach (var device in _Devices)
            {
                if(device.ID == v1)
                {
                    if(device.CanHidden)
                        device.IsVisible = v2;
                    return;
                }
                foreach (var n in device.Childrens)
                {
                    if (n.ID == v1)
                    {
                        return;
                    }
                    foreach (var n2 in n.Childrens)
                    {
                        if (n2.ID == v1)
                        {
                            if (n2.CanHidden)
                                n2.IsVisible = v2;
                            return;
                        }
                        if (n2.Childrens != null)
                        {
                            foreach (var n3 in n2.Childrens)
                            {
                                if (n3.ID == v1)
                                {
                                    if (((Sheet1)n3).CanHidden)
                                        ((Sheet1)n3).IsVisible = v2;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Find, FindAndSetErr, FindAndSetEx, FindAndSetChange and FindAndSetVisbile read this
        /// property's field, while Find_1 and the TreeTravel methods read TC.Devices directly. They
        /// see the same tree only if TC.Devices still returns what was last stored here.
        /// </summary>
        public ObservableCollection<Device> Devices
        {
            get
            {
                return _Devices;
            }
            set
            {
                _Devices = value;
                OnPropertyChanged(() => Devices);
            }
        }

        /// <summary>
        /// Public field behind SelectedItemName. Writing the field directly skips the
        /// property-change notification.
        /// </summary>
        public string _SelectedItemName;
        public string SelectedItemName
        {
            get
            {

                return _SelectedItemName;
            }
            set
            {
                _SelectedItemName = value;
                OnPropertyChanged(() => SelectedItemName);
            }
        }

        /// <summary>
        /// Finds the node with ID 160 by recursive search and casts it to Device. A missing node is
        /// ignored, but a node that is not a Device throws InvalidCastException.
        /// </summary>
        internal void SetSerNum(string value)
        {
            object find = Find_1(160);
            if (find != null)
                ((Device)find).SerNum = value;
        }
    }
}
