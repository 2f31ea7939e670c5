/*
 * Converts a camera-to-point offset into two angles: a horizontal angle around the vertical axis
 * measured from world forward, and a vertical angle against the horizontal plane. Start does this
 * for its own object into VH, and PositionToPanoramic does it for any position.
 */
using UnityEngine;


public class FocusPosition : MonoBehaviour {
	public Camera MainCamera;
	private Vector3 LPOSITION;

	public Vector2 VH;

	// Use this for initialization
	[ContextMenu("Start")]
	void Start()
	{

		LPOSITION = transform.position - MainCamera.transform.position;

		// VH is (vertical, horizontal), the reverse of PositionToPanoramic's (horizontal,
		// vertical).
		VH = new Vector2(pY(),pX());
	 

	}


	float pX(){
		// World forward (0,0,1) gives A = (0,-1), with z negated.
		Vector2 A = new Vector2(Vector3.forward.x, -Vector3.forward.z);
		Vector3 H = LPOSITION - Vector3.Dot(LPOSITION,Vector3.up)*Vector3.up;//在水平面的投影
		Vector2 B = new Vector2(H.x, H.z);
		float Vang = VectorAngle(A, B);


		return Vang;
	}
	float pY(){
		Vector3 H = LPOSITION - Vector3.Dot(LPOSITION, Vector3.up) * Vector3.up;//在水平面的投影
		float H1 = Vector3Angle(LPOSITION,H);
		return H1;
	}


	static float VectorAngle(Vector2 from, Vector2 to){
		float angle;
		Vector3 cross = Vector3.Cross(from, to);
		angle = Vector2.Angle(from, to); 
		// The cross product's z is from.x*to.y - from.y*to.x. For example, from (0,-1) to (1,0)
		// gives +1, so the result is -90.
		return cross.z > 0 ? -angle : angle;
	}

	private static float Vector3Angle(Vector3 from, Vector3 to){
		// A vertical offset has a zero-length projection, so fixed values are returned: -90 for
		// up, 90 for down, and 0 for a zero offset.
		if (from.x == 0 && from.z == 0)//分为完全垂直和旋转斜垂直
		{
			if (from.y > 0)
			{//仰视为-90
				return -90;
			}
			else if (from.y == 0)
			{
				return 0;
			}
			else {//俯视为90
				return 90;
			}
 
		}
		//注意仰视角与鱼眼图的正负相反，更好理解，但是vector求出的本来就是正值，这儿刚好可以得到仰视为负，俯视为正
		float angle = Vector3.Angle(from, to); 
		return from.y > 0? -angle : angle;
	}

	/// <summary>
	/// 位置转全景图位置
	/// </summary>
	/// <param name="Position">Position.</param>
	public static Vector2 PositionToPanoramic(Vector3 Position,GameObject MainCamera) {

		Vector3 target = Position - MainCamera.transform.position;

		Vector2 A = new Vector2(Vector3.forward.x,-Vector3.forward.z);
		Vector3 H = target - Vector3.Dot(target,Vector3.up)*Vector3.up;//在水平面的投影
		Vector2 B = new Vector2(H.x,H.z);
		float Hang = VectorAngle(A,B);

		float Vang = Vector3Angle(target,H);

		return new Vector2(Hang,Vang);

	}



}
