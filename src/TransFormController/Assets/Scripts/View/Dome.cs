/*
 * Applies a fixed perspective warp to a texture at start and puts the original pixels back on
 * destroy. Start copies the texture into a Mat, builds a matrix from four fixed point pairs, warps
 * the image and writes it into the texture. OnDestroy writes the saved pixels back.
 */
using UnityEngine.cv;
using UnityEngine;


public class Dome : MonoBehaviour
{

    public Texture2D images;
	Mat _img;

    void Start()
    {
		_img=new Mat(images);
		Matrix3x3 martix = PerspectiveTransform.TransformMatrix(new Point(0,0),new Point(_img.cols-1,0),new Point(_img.cols/4,_img.row/2),new Point((int)(_img.cols*0.67f),_img.row/2),
																	new Point(0,0),new Point((_img.cols-1),0),new Point(0,(_img.row-1)),new Point((_img.cols-1),(_img.row-1)));
		Mat result=PerspectiveTransform.Transform(_img,martix);
		images.SetPixels32(result.data);
	
        images.Apply();
    }

	void Update () {
	}

    void OnDestroy()
    {
        images.SetPixels32(_img.data);
        images.Apply();
    }

}
