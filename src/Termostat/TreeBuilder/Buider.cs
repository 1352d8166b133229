/*
 * Rebuilds the tree state held in the AppContext singleton for a given tree code, then binds the
 * driver and the shared connection to a device. The constructor does all the work in order: it
 * disposes the previous tree builder and tree factory, builds a new TreeFactory and its tree,
 * picks a matrix generator and a TC rebuild argument by code, creates a new Tree_Builder, and
 * finally calls CreateIConection. The same integer serves as the tree code and, cast, as the
 * ConnectionType, so the two always move together. Dispose releases only the shared Tree_Builder
 * and leaves the factory, driver and connection in place.
 */
using System;
using Unversal.Interfaces;
using DalriLin.Common;
using SelbeMex.Common.Shem_TREE;

using DalriLin.Unit;
using SelbeMex.Drivers;
using Termostat.Drivers;
using Termostat.Common.Interfaces;
using Termostat.Interfaces;
namespace Termostat.TreeBuilder
{
    /// <summary>
    /// Keeps no tree objects in its own fields; everything it builds is stored in AppContext, so
    /// constructing a second Buider replaces what the first one built.
    /// </summary>
    public class Buider : BaseModel
    {

        /// <summary>
        /// Set from the constructor argument and later cast to ConnectionType in CreateIConection.
        /// </summary>
        public int TreeCode { get; set; }
       
       
        /// <summary>
        /// The null check and reset make repeated calls harmless; only TBuilder is cleared, TF is
        /// not touched.
        /// </summary>
        public void Dispose()
        {

            if (Singleton<units.AppContext>.Instance.TBuilder != null)
            {
                Singleton<units.AppContext>.Instance.TBuilder.Dispose();
                Singleton<units.AppContext>.Instance.TBuilder = null;
            }
        }
        public Buider(int _TreeCode, IDev Dev)
        {
            TreeCode = _TreeCode;
            // The empty catch absorbs the NullReferenceException thrown when no previous builder
            // exists, so construction goes on.
            try
            {
                Singleton<units.AppContext>.Instance.TBuilder.Dispose();
            }
            catch { };

            try
            {
                Singleton<units.AppContext>.Instance.TF.Dispose();
            }
            catch { };
            //удаляем прошлое дерево, если оно есть

            Singleton<units.AppContext>.Instance.TF = new TreeFactory(_TreeCode);
            // The tree is created here, before the matrix and TC are rebuilt in the switch below.
            Singleton<units.AppContext>.Instance.TF.CreateTree();


            // Codes 0 and 256 use Creatematrix, while codes -2, 16 and 4096 use Creatematrix_2.
            // Any other code falls into default, which uses Creatematrix but passes -1 to
            // TC.ReCreate instead of the code. For example, code 16 gives Creatematrix_2 and
            // ReCreate(16), while code 5 gives Creatematrix and ReCreate(-1).
            switch (_TreeCode)
                {
                    
                    default:

                        Singleton<units.AppContext>.Instance.FRTmatrix = FRT_Creator.Creatematrix();

                        Singleton<units.AppContext>.Instance.TC.ReCreate(-1);
                        // The builder is disposed again just before it is replaced, and the try
                        // guards the case where it is still null.
                        try
                        {
                            Singleton<units.AppContext>.Instance.TBuilder.Dispose();
                        }
                        catch { };
                        Singleton<units.AppContext>.Instance.TBuilder = new Tree_Builder(_TreeCode, Dev);
                      
                        break;



                    case 0:

                        Singleton<units.AppContext>.Instance.FRTmatrix = FRT_Creator.Creatematrix();

                        Singleton<units.AppContext>.Instance.TC.ReCreate(0);
                        try
                        {
                            Singleton<units.AppContext>.Instance.TBuilder.Dispose();
                        }
                        catch { };
                        Singleton<units.AppContext>.Instance.TBuilder = new Tree_Builder(TreeCode, Dev);
                        break;

                    case -2:

                        Singleton<units.AppContext>.Instance.FRTmatrix = FRT_Creator.Creatematrix_2();

                        Singleton<units.AppContext>.Instance.TC.ReCreate(-2);
                        try
                        {
                            Singleton<units.AppContext>.Instance.TBuilder.Dispose();
                        }
                        catch { };
                        Singleton<units.AppContext>.Instance.TBuilder = new Tree_Builder(TreeCode, Dev);
                        break;

                    case 16:

                        Singleton<units.AppContext>.Instance.FRTmatrix = FRT_Creator.Creatematrix_2();

                        Singleton<units.AppContext>.Instance.TC.ReCreate(16);
                        try
                        {
                            Singleton<units.AppContext>.Instance.TBuilder.Dispose();
                        }
                        catch { };
                        Singleton<units.AppContext>.Instance.TBuilder = new Tree_Builder(TreeCode, Dev);
                        break;

                    case 256:

                        Singleton<units.AppContext>.Instance.FRTmatrix = FRT_Creator.Creatematrix();

                        Singleton<units.AppContext>.Instance.TC.ReCreate(256);
                        try
                        {
                            Singleton<units.AppContext>.Instance.TBuilder.Dispose();
                        }
                        catch { };
                        Singleton<units.AppContext>.Instance.TBuilder = new Tree_Builder(TreeCode, Dev);
                        break;


                    case 4096:

                        Singleton<units.AppContext>.Instance.FRTmatrix = FRT_Creator.Creatematrix_2();

                        Singleton<units.AppContext>.Instance.TC.ReCreate(4096);
                        try
                        {
                            Singleton<units.AppContext>.Instance.TBuilder.Dispose();
                        }
                        catch { };
                        Singleton<units.AppContext>.Instance.TBuilder = new Tree_Builder(TreeCode, Dev);
                        break;



                }





            // Runs last, once the tree objects are in place, to point the driver and the shared
            // connection at Dev.
            CreateIConection(Dev);

        }

        private void CreateIConection(IDev _dev)

        {
            // An existing driver is reused and only its protocol is switched; a DriverBase is
            // created only when no driver is set.
            IDriver MD = Singleton<units.AppContext>.Instance.Driver;
            if (MD != null)


            {
                MD.SetProtocol((ConnectionType)TreeCode, _dev);




            }
            else
            {
                Singleton<units.AppContext>.Instance.Driver = new DriverBase();

              
                Singleton<units.AppContext>.Instance.Driver.SetProtocol((ConnectionType)this.TreeCode, _dev);

            }

            // The connection under the key iConnection is created once and afterwards updated in
            // place, so anything holding that object sees the new device and connection type. It
            // is stored back under the same key in both cases.
            object o = Singleton<units.AppContext>.Instance.GlobalProperty.GetValuebykey("iConnection");

            if (o == null) o = new MConnection(_dev, (ConnectionType)this.TreeCode);
            else
            {
                ((MConnection)o).DEV = _dev;
                ((MConnection)o).TypeOfConnetion = (ConnectionType)this.TreeCode;

            }

            Singleton<units.AppContext>.Instance.GlobalProperty.Setbykey("iConnection", o);

        }






    }
}
