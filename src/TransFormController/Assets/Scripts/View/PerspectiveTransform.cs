/*
 * Computes a 3x3 perspective matrix from two sets of four points and warps a Mat with it.
 * TransformMatrix builds one matrix for each point set with CompanyMatrix, inverts the first and
 * multiplies it by the second. Transform then applies the result to each output pixel and samples
 * the source at the truncated coordinates.
 */
namespace UnityEngine.cv
{
	public class Point
	{
		public float x;
		public float y;
		public Point()
		{
			x=0;
			y=0;
		}
		/// <summary>
		/// Only integer coordinates can be passed in; Dome casts cols*0.67f to int for this reason.
		/// </summary>
		public Point(int x,int y)
		{
			this.x=x;
			this.y=y;
		}
	}

	public class PerspectiveTransform{
		public PerspectiveTransform (){}
		/// <summary>
		/// 求其透视变换矩阵
		/// </summary>
		/// <returns>表示变换矩阵</returns>
		/// <param name="topleft">矩阵左上角坐标</param>
		/// <param name="topright">矩阵右上角坐标</param>
		/// <param name="bottomleft">矩阵左下角坐标</param>
		/// <param name="bottomright">矩阵右下角坐标</param>
		/// <param name="TransformTopleft">矩阵变换后左上角坐标</param>
		/// <param name="TransformTopright">矩阵变换后右上角坐标</param>
		/// <param name="TransformBottomleft">矩阵变换后左下角坐标</param>
		/// <param name="TransformBottomright">矩阵变换后右下角坐标</param>
		public static Matrix3x3 TransformMatrix(Point topleft,Point topright,Point bottomleft,Point bottomright,
									   Point TransformTopleft,Point TransformTopright,Point TransformBottomleft,Point TransformBottomright)
		{


			// Each CompanyMatrix result maps a square of unit coordinates onto one set of four
			// points. Inverting the first and multiplying it by the second chains the two
			// mappings.
			Matrix3x3 M11=CompanyMatrix(topleft,topright,bottomleft,bottomright).inversematrix();
			Matrix3x3 M12=CompanyMatrix(TransformTopleft,TransformTopright,TransformBottomleft,TransformBottomright);


			return M11*M12;
		}

		/// <summary>
		/// 计算单映射矩阵
		/// </summary>
		/// <returns>表示变换矩阵</returns>
		/// <param name="topleft">矩阵左上角坐标</param>
		/// <param name="topright">矩阵右上角坐标</param>
		/// <param name="bottomleft">矩阵左下角坐标</param>
		/// <param name="bottomright">矩阵右下角坐标</param>

		public static Matrix3x3 CompanyMatrix(Point topleft,Point topright,Point bottomleft,Point bottomright)
		{

			Matrix3x3 matrix=new Matrix3x3();
			float dx1= topleft.x-topright.x+bottomleft.x-bottomright.x;
			float dy1= topleft.y-topright.y+bottomleft.y-bottomright.y;
			// When dx1 and dy1 are both zero, the points satisfy topleft+bottomleft =
			// topright+bottomright, a parallelogram. The matrix is then affine: the third column
			// stays 0, 0, 1.
			if(dx1==0&&dy1==0)
			{
				matrix.A11=topright.x-topleft.x;
				matrix.A21=bottomright.x-topleft.x;
				matrix.A31=topleft.x;
				matrix.A12=topright.y-topleft.y;
				matrix.A22=bottomright.y-topleft.y;
				matrix.A32=topleft.y;
				matrix.A33=1;
			}
			else
			{
				float dx2=topright.x-bottomleft.x;
				float dx3=bottomright.x-bottomleft.x;
				float dy2=topright.y-bottomleft.y;
				float dy3=bottomright.y-bottomleft.y;
				// div is the determinant of the two edge vectors. a13 and a23 are the perspective
				// terms found by Cramer's rule from dx1 and dy1.
				float div=dx2*dy3-dx3*dy2;
				float a13=(dx1*dy3-dx3*dy1)/div;
				float a23=(dx2*dy1-dx1*dy2)/div;
				matrix.A11=topright.x-topleft.x+a13*topright.x;
				matrix.A21=bottomright.x-topleft.x+a23*bottomright.x;
				matrix.A31=topleft.x;
				matrix.A12=topright.y-topleft.y+a13*topright.y;
				matrix.A22=bottomright.y-topleft.y+a23*bottomright.y;
				matrix.A32=topleft.y;
				matrix.A13=a13;
				matrix.A23=a23;
				matrix.A33=1;
			}

			return matrix;
		}
		/// <summary>
		/// 最邻近插值算法
		/// </summary>
		/// <returns>变换后的图像.</returns>
		/// <param name="inputimg">输入图像.</param>
		/// <param name="matrix">变换矩阵.</param>
		public static Mat Transform(Mat inputimg,Matrix3x3 matrix)
		{
			// The output begins as a same-size Mat of default Color32 values (all zero). Pixels
			// whose mapped point falls outside the source keep that value.
			Mat outputimg = new Mat (inputimg);

			for(int row=0;row<inputimg.row;row++)
			{
				for(int col=0;col<inputimg.cols;col++)
				{
					Vector2 pointj=new Vector2(col,row);
					//变换后的坐标点
					Vector2 pointi=matrix*pointj;
					// Mapped points outside [0,cols) x [0,row) are skipped. Points inside are
					// truncated by the int casts on the next line, so (3.7, 2.2) reads source
					// pixel column 3, row 2.
					if(pointi.x < 0||pointi.x>=inputimg.cols||pointi.y<0||pointi.y >=inputimg.row)
						continue;
					outputimg.data [row*inputimg.cols+col] = inputimg.data [(int)pointi.y*(inputimg.cols) + (int)pointi.x];
				}
			}
			return outputimg;
		}

	}
}
