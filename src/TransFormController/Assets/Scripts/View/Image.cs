/*
 * Holds an image as row and column counts plus a flat Color32 array indexed as row*cols+col.
 * Mat(Mat) copies only the size and leaves every pixel at its default value; setp returns the
 * pixel count.
 */
using UnityEngine;
namespace UnityEngine.cv
{
	public class Mat:MonoBehaviour
	{
		public int row;
		public int cols;
		public Color32[] data;

		public Mat()
		{
			row=0;
			cols=0;
			data=new Color32[0];
		}
		public Mat(Texture2D image)
		{
			row=image.height;
			cols=image.width;
			data=image.GetPixels32();
		}

		public Mat(int row,int cols)
		{
			this.row=row;
			this.cols=cols;
			data=new Color32[this.row*this.cols];
		}
		public Mat(Mat img)
		{
			row=img.row;
			cols=img.cols;
			data=new Color32[row*cols];
		}

		public int setp
		{
			get{return row*cols;}
		}

	}
}
