/*
 * A mutable holder for three double coordinates; the constructor stores them as given, and each
 * property reads or replaces one coordinate.
 */
namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	public class Point3D
	{
		private double		m_X;
		private double		m_Y;
		private double		m_Z;

		public Point3D(double CoordinateX, double CoordinateY, double CoordinateZ)
		{
			m_X = CoordinateX;
			m_Y = CoordinateY;
			m_Z = CoordinateZ;
		}

		public double X
		{
			set{m_X = value;}
			get{return m_X;}
		}

		public double Y
		{
			set{m_Y = value;}
			get{return m_Y;}
		}

		public double Z
		{
			set{m_Z = value;}
			get{return m_Z;}
		}
	}
}
