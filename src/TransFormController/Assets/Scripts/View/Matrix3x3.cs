namespace UnityEngine.cv
{
	/// <summary>
	/// 3x3矩阵(行向量约定: [x y 1] * M, 再做透视除法)
	/// </summary>
	public class Matrix3x3
	{
		public float A11, A12, A13;
		public float A21, A22, A23;
		public float A31, A32, A33;

		/// <summary>
		/// 逆矩阵
		/// </summary>
		public Matrix3x3 inversematrix()
		{
			float det = A11 * (A22 * A33 - A23 * A32) - A12 * (A21 * A33 - A23 * A31) + A13 * (A21 * A32 - A22 * A31);
			Matrix3x3 m = new Matrix3x3();
			m.A11 = (A22 * A33 - A23 * A32) / det;
			m.A12 = (A13 * A32 - A12 * A33) / det;
			m.A13 = (A12 * A23 - A13 * A22) / det;
			m.A21 = (A23 * A31 - A21 * A33) / det;
			m.A22 = (A11 * A33 - A13 * A31) / det;
			m.A23 = (A13 * A21 - A11 * A23) / det;
			m.A31 = (A21 * A32 - A22 * A31) / det;
			m.A32 = (A12 * A31 - A11 * A32) / det;
			m.A33 = (A11 * A22 - A12 * A21) / det;
			return m;
		}

		public static Matrix3x3 operator *(Matrix3x3 a, Matrix3x3 b)
		{
			Matrix3x3 m = new Matrix3x3();
			m.A11 = a.A11 * b.A11 + a.A12 * b.A21 + a.A13 * b.A31;
			m.A12 = a.A11 * b.A12 + a.A12 * b.A22 + a.A13 * b.A32;
			m.A13 = a.A11 * b.A13 + a.A12 * b.A23 + a.A13 * b.A33;
			m.A21 = a.A21 * b.A11 + a.A22 * b.A21 + a.A23 * b.A31;
			m.A22 = a.A21 * b.A12 + a.A22 * b.A22 + a.A23 * b.A32;
			m.A23 = a.A21 * b.A13 + a.A22 * b.A23 + a.A23 * b.A33;
			m.A31 = a.A31 * b.A11 + a.A32 * b.A21 + a.A33 * b.A31;
			m.A32 = a.A31 * b.A12 + a.A32 * b.A22 + a.A33 * b.A32;
			m.A33 = a.A31 * b.A13 + a.A32 * b.A23 + a.A33 * b.A33;
			return m;
		}

		/// <summary>
		/// 点变换(含透视除法)
		/// </summary>
		public static Vector2 operator *(Matrix3x3 m, Vector2 p)
		{
			float w = m.A13 * p.x + m.A23 * p.y + m.A33;
			return new Vector2((m.A11 * p.x + m.A21 * p.y + m.A31) / w, (m.A12 * p.x + m.A22 * p.y + m.A32) / w);
		}
	}
}
