/*
 * Holds a long idPoint paired with a bool Value; the parameterless constructor starts them at 0
 * and false.
 */
namespace DalriLin.Common
{
    public class ActivateParam
    {
        public ActivateParam()
        {
            idPoint = 0;
            Value = false;
        }
        public ActivateParam(long __idPoint,bool __Value)
        {
            idPoint = __idPoint;
            Value = __Value;
        }
        public long idPoint { get; set; }

        public bool Value { get; set; }
    }

}
