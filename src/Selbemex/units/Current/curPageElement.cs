/*
 * Holds three curRecord entries in TV, all created non-null at construction. TV1 to TV3 read and
 * write TV indices 0 to 2.
 */
namespace SelbeMex.units.Current
{
	public class curPageElement
	{

		public curPageElement()
		{
			TV = new curRecord[3];
            for (int i = 0; i < 3; i++)
                TV[i] = new curRecord();
        }
		
		public curRecord[] TV;

		public curRecord TV1 { get { return TV[0];} set { TV[0] = value; } }
		public curRecord TV2 { get { return TV[1]; } set { TV[1] = value; } }
		public curRecord TV3 { get { return TV[2]; } set { TV[2] = value; } }

	}
}
