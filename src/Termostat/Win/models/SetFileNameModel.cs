/*
 * Holds and validates the path of a data file kept under FileDevSettings/FileName in the
 * application settings. Construction reads the stored path through the FilePath setter, which runs
 * ValidatePath, and makes sure a Save folder exists under the user's Documents folder for the file
 * dialog to start in. Select opens that dialog and feeds the chosen file back through FilePath,
 * and SetValue writes the path back and saves the settings only while CanApply is true.
 */
using System;
using Termostat.ContentClasess;
using Termostat.Interfaces;
using Unversal.Interfaces;
using DalriLin.Common;
using System.IO;
using Microsoft.Win32;

namespace Termostat.Win.models
{
    public class SetFileNameModel : BaseModel
    {
  

        const string path1  = "ПрамерТС-100_Мастер_2/WorkPlace/CurrentDoc";
        const string path02 = "ПрамерТС-100_Мастер_2";
        const string path2  = "Save";
        protected string _path;


        public SetFileNameModel()
        {
            // Assigning through the property validates the stored path at once, so FilePathValid
            // and CanApply are set before the view reads them.
            FilePath = Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.Getbykey("FileDevSettings", "FileName");
            string mydocpath = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            var dir = Path.Combine(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), path02);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string path11 = Path.Combine(dir, path2);
            if (!Directory.Exists(path11))
            {
                Directory.CreateDirectory(path11);
            }
            // _path is used only as the starting folder of SelectFile's dialog.
            _path = path11;
            Header = "Выбор файла";

        }

        public SetFileNameModel(string header)
        {
            FilePath = Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.Getbykey("FileDevSettings", "FileName");
            string mydocpath = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            var dir = Path.Combine(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), path02);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string path11 = Path.Combine(dir, path2);
            if (!Directory.Exists(path11))
            {
                Directory.CreateDirectory(path11);
            }
            _path = path11;
            Header = header;

        }

        public string Header { get; set; }
     

        //проверяем путь на корректность
        private bool ValidatePath()
        {
            try
            {

                // Whatever happens in this branch, a null or empty path ends with FilePathValid
                // and CanApply false, either through File.Exists or the catch.
                if (string.IsNullOrEmpty(_FilePath))
                {
                    _FilePath = Path.GetFullPath(_FilePath);
                    FilePathValid = false;
                }
                else
                {
                    // A path starting with .\ is made relative to the application base: with
                    // APPBASE C:\App\ the value .\data\log.bin becomes C:\App\data\log.bin. A
                    // one-character path throws here and is caught.
                    if (_FilePath[0] == '.' && _FilePath[1] == '\\')
                    {
                        _FilePath = Path.GetFullPath(_FilePath.Replace(".\\", Convert.ToString(AppDomain.CurrentDomain.GetData("APPBASE"))));
                    }
                    else _FilePath = Path.GetFullPath(_FilePath);
                }


                if (!File.Exists(_FilePath))
                {
                    FilePathValid = false;
                    CanApply = false;
                }
                else
                {
                    FilePathValid = true;
                    CanApply = true;
                }
            }
            catch
            {
                // Any exception, such as an illegal path character, marks the path invalid.
                FilePathValid = false;
                CanApply      = false;
            }
            return FilePathValid;
        }
        //путь до файла журнала измерений
        private string _FilePath;
        public string FilePath
        {
            get { return _FilePath; }
            set
            {
                // ValidatePath writes the normalized full path into the backing field, not the
                // property, so the setter does not call itself; the notification below then
                // carries the normalized value.
                _FilePath = value;
                ValidatePath();
                OnPropertyChanged(() => FilePath);
            }

        }



        private bool _FilePathValid;
        public bool FilePathValid
        {
            get { return _FilePathValid; }
            set
            {
                _FilePathValid = value;
                OnPropertyChanged(() => FilePathValid);
            }

        }
        protected bool _CanApply;
        public bool CanApply
        {
            get { return _CanApply; }
            set
            {
                _CanApply = value;
                OnPropertyChanged(() => CanApply);
            }
        }
        // обновление пути
        public bool SetValue()
        {
            // Nothing is written unless the last validation found an existing file.
            if (!CanApply) return false;

            try
            {
                 Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.Setbykey("FileDevSettings", "FileName", FilePath);
                 // The result is that of Save; an exception from either call gives false.
                 return  Singleton<Termostat.units.AppContext>.Instance.GetISettings().Save();
            }
            catch
            {
                return false;
            }
            
        }
        //выбор пути
        public string SelectFile(string Fullfilter,string header)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = Fullfilter;
                // Opens in the Save folder prepared by the constructor; only a confirmed dialog
                // returns a file name, while cancelling, closing or any exception returns null.
                dialog.InitialDirectory = _path;
                dialog.Title = header;
                dialog.Multiselect = false;
                bool? res = dialog.ShowDialog();

                if (res == true)
                {
                    return dialog.FileName;
                }
                else
                {
                    return null;
                }


            }
            catch
            {
                return null;
            }
        }
        //выбор файла данных
        public void Select()
        {
            string fpath = SelectFile(@"Файлы образа флэш-памяти (*.bin)|*.bin|Файл настроек (*.cfg)|*.cfg", "Загрузка данных");
            // Cancelling leaves FilePath unchanged; a chosen file goes through the setter and is
            // revalidated.
            if (!string.IsNullOrEmpty(fpath))
            {
                FilePath = fpath;
            }
        }

    }
}
