/*
 * View model for a password prompt. The entered string arrives through Password and is parsed into
 * the uint text. isitequ compares it with the stored passwd and publishes the outcome through
 * isEqu, while canshow starts false.
 */
using DalriLin.Common;

namespace DalriLin.Win.models
{
    public class PasswdWinModel : BaseModel
    {
        private bool _isEqu;
        private uint _text;
        /// <summary>
        /// Starts true and is reset by the text setter, so only a failed parse in the Password
        /// setter leaves it false.
        /// </summary>
        private bool _textValid = true;
        private string _Password;
        private bool _canshow;

        public PasswdWinModel(uint __passwd)
        {
            passwd = __passwd;
            canshow = false;
        }
        /// <summary>
        /// passwd stays 0 with this constructor.
        /// </summary>
        public PasswdWinModel()
        {
            canshow = false;
        }

        public bool isEqu
        {
            get
            {
                return _isEqu;
            }
            set
            {
                _isEqu = value;
                OnPropertyChanged(() => isEqu);
            }
        }
        public uint text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                _textValid = true;
                OnPropertyChanged(() => text);
            }
        }
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
                // On a failed parse, text keeps its previous value. "0123" parses to 123, while
                // "abc", "-5", "4294967296" or null mark the input invalid.
                try
                {
                    text = uint.Parse(_Password);
                }
                catch { _textValid = false; }
                OnPropertyChanged(() => Password);
            }
        }
        private uint passwd
        {
            get;set;
        }

        public bool canshow
        {
            get
            {
                return _canshow;
            }
            set
            {
                _canshow = value;
                OnPropertyChanged(() => canshow);
            }
        }

        internal void isitequ()
        {
            isEqu = _textValid && (text == passwd);
        }
    }
}
