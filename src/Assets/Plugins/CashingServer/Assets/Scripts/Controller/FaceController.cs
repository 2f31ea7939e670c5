using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using DG.Tweening;

public class FaceController : MonoBehaviour
{
	public RectTransform VerticalPanel;
	public RectTransform HorizontalPanel;
	WebCamTexture CameraTexture;
	public RawImage CameraPicture;
	GameObject CutBtn;
	GameObject OKBtn;
	GameObject ResetBtn;
	Quaternion baseRotation;
	public Texture2D CutTexture;
	RectTransform ShowPanel;
	public UnityAction<Texture2D> CallBack;
	public UnityAction<WWW> LoginCallBack;
	public AudioSource AudioPlayer;
	public AudioClip IdentifyAudio;
	public AudioClip SuccessfulAudio;
	string PhoneNumber;

	/// <summary>
	///  获取人脸图片
	/// </summary>
	/// <param name="_callBack">返回值</param>
	public static void Show(UnityAction<Texture2D> _callBack)
	{
		GameObject GetFaceCanvas = Instantiate(Resources.Load("GetFaceCanvas")) as GameObject;
		GetFaceCanvas.GetComponent<FaceController>().CallBack = _callBack;
		GetFaceCanvas.GetComponent<FaceController>().GetStart();
	}
	/// <summary>
	/// 人脸登录             
	/// </summary>
	/// <param name="_loginCallBack">返回值</param>
	/// <param name="phonenumber">电话号码</param>
	public static void ShowLogin(UnityAction<WWW> _loginCallBack, string phonenumber)
	{
		GameObject GetFaceCanvas = Instantiate(Resources.Load("FaceLoginCanvas")) as GameObject;
		GetFaceCanvas.GetComponent<FaceController>().LoginCallBack = _loginCallBack;
		GetFaceCanvas.GetComponent<FaceController>().PhoneNumber = phonenumber;
		GetFaceCanvas.GetComponent<FaceController>().LoginStart();
	}
	/// <summary>
	/// 音乐开关
	/// </summary>
	/// <param name="Tog">按钮</param>
	public void AudioSwitch(Toggle Tog)
	{
		if (Tog.isOn)
		{
			Tog.transform.Find("Background").gameObject.SetActive(true);
			Tog.transform.Find("Checkmark").gameObject.SetActive(false);
			AudioPlayer.enabled = true;
			AudioPlayer.UnPause();
		}
		else
		{
			Tog.transform.Find("Background").gameObject.SetActive(false);
			Tog.transform.Find("Checkmark").gameObject.SetActive(true);
			AudioPlayer.Pause();
			AudioPlayer.enabled = false;
		}
	}

	/// <summary>
	/// 启动调用
	/// </summary>
	void LoginStart()
	{
		ShowPanel = VerticalPanel;
		ShowPanel.gameObject.SetActive(true);
		ShowPanel.DOAnchorPosY(0, 0.5f).OnComplete(
				() =>
				{
					CameraPicture = ShowPanel.Find("Mask/CameraImage").GetComponent<RawImage>();
					baseRotation = CameraPicture.GetComponent<RectTransform>().rotation;
					StartCoroutine(Launch());
				});
	}
	/// <summary>
	/// 人脸登录方法
	/// </summary>
	/// <returns></returns>
	IEnumerator FaceLogin()
	{
		AudioPlayer.clip = IdentifyAudio;
		AudioPlayer.loop = true;
		AudioPlayer.Play();
		yield return new WaitForSeconds(2);
		WWWForm message = new WWWForm();
		message.AddField("a", "AipFaceSeaImg");
		string id = string.Empty;
      
		if (id == string.Empty)
		{
			id = GlobalClass.DevId;
		}
		message.AddField("uuid", id);
		message.AddField("tel", PhoneNumber);
		string type = "ios";
		#if UNITY_ANDROID
		type = "android";
		#endif
		message.AddField("type", type);
		message.AddField("file", Convert.ToBase64String(GetCameraPixels().EncodeToJPG(100)));
		WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, message);
		yield return NetWorkObject;
		if (string.IsNullOrEmpty(NetWorkObject.error))
		{
			Debug.Log(NetWorkObject.text);
			string[] results = NetWorkObject.text.Split('*');
			switch (results[0])
			{
				case "1":
					AudioPlayer.clip = SuccessfulAudio;
					AudioPlayer.loop = false;
					AudioPlayer.Play();
					yield return new WaitForSeconds(1.730f);

					if (LoginCallBack != null)
					{
						LoginCallBack(NetWorkObject);
					}
					Close();
					break;
				case "2":
					UguiMessageBox.Show("提示", results[1]);
					Close();
					break;
				case "-1":
					yield return StartCoroutine(FaceLogin());
					break;
			}

		}
		else
		{
			if (LoginCallBack != null)
			{
				LoginCallBack(NetWorkObject);
			}
			Close();
		}
	}
	/// <summary>
	/// 启动调用
	/// </summary>
	void GetStart()
	{
		ShowPanel = VerticalPanel;
		
		ShowPanel.gameObject.SetActive(true);
		ShowPanel.DOAnchorPosY(0, 0.5f).OnComplete(
				() =>
				{
					CutBtn = ShowPanel.Find("Bottom/Cut").gameObject;
					ResetBtn = ShowPanel.Find("Bottom/Reset").gameObject;
					OKBtn = ShowPanel.Find("Bottom/Ok").gameObject;
					CameraPicture = ShowPanel.Find("Mask/CameraImage").GetComponent<RawImage>();
					ResetBtn.SetActive(false);
					OKBtn.SetActive(false);
					baseRotation = CameraPicture.GetComponent<RectTransform>().rotation;
					StartCoroutine(Launch());

				});
	}
	/// <summary>
	/// 启动摄像头捕捉图片信息
	/// </summary>
	IEnumerator Launch()
	{
		WebCamDevice[] devices = WebCamTexture.devices;
		string deviceName = string.Empty;
		if (devices.Length > 1)
		{
			foreach (var item in devices)
			{
				if (item.isFrontFacing)
				{
					deviceName = item.name;
					break;
				}
			}
		}

		if (CameraTexture == null)
		{
			#if UNITY_IOS
				CameraTexture = new WebCamTexture(deviceName, 640, 480, 23);
			#else
			CameraTexture = new WebCamTexture(deviceName, 640, 480, 23);
			#endif
		}

		CameraTexture.Play();
		float x = 1, y = CameraTexture.videoVerticallyMirrored ? -1 : 1;
		#if UNITY_IOS
		x = -y;
		#else
		x = -y;
		#endif


		CameraPicture.GetComponent<RectTransform>().localScale = new Vector3(x, y, 1);
		while (true)
		{

			if (CameraTexture.didUpdateThisFrame)
			{
                
				if (CameraPicture.texture == null)
				{
					CameraPicture.texture = CameraTexture;
					if (LoginCallBack != null)
					{
						StartCoroutine(FaceLogin());
					}
				}

				break;
			}
			yield return null;
		}


	}

	void Update()
	{
		if (CameraTexture != null && CameraTexture.isPlaying)
		{
			CameraPicture.GetComponent<RectTransform>().rotation = baseRotation * Quaternion.AngleAxis(CameraTexture.videoRotationAngle, Vector3.forward);
		}
	}
	/// <summary>
	/// 重新拍摄
	/// </summary>
	public void Reset()
	{
		OKBtn.SetActive(false);
		ResetBtn.SetActive(false);
		CutBtn.SetActive(true);
		CutTexture = null;
		CameraTexture.Play();
		Resources.UnloadUnusedAssets();
      
	}
	/// <summary>
	/// 结束摄像头
	/// </summary>
	public void Close()
	{
		CameraTexture.Stop();
		StopAllCoroutines();
	    CutTexture=null;
		ShowPanel.DOAnchorPosY(768,0.5f).OnComplete(()=>{Destroy(gameObject);Resources.UnloadUnusedAssets();});
	}
	/// <summary>
	/// 截图
	/// </summary>
	public void Cut()
	{
		Debug.Log("CameraSize:" + CameraTexture.width + ":" + CameraTexture.height);
        
		CutTexture = GetCameraPixels();
		CameraTexture.Pause();
		OKBtn.SetActive(true);
		ResetBtn.SetActive(true);
		CutBtn.SetActive(false);
	}
	/// <summary>
	/// 确认
	/// </summary>
	public void Ok()
	{
		if (CallBack != null)
		{
			CallBack(CutTexture);
		}
		Close();
	}

	Texture2D GetCameraPixels()
	{
        
		int TextureWidth = CameraTexture.width;
		int TextureHeight = CameraTexture.height;
		int size = 0;
		int OffsetX = 0;
		int OffsetY = 0;

		if (TextureWidth > TextureHeight)
		{
			size = TextureHeight;
			OffsetX = (TextureWidth - size) / 2;
		}
		else
		{
			size = TextureWidth;
			OffsetY = (TextureHeight - size) / 2;
		}

		Texture2D tex = new Texture2D(size, size, TextureFormat.RGB24, false);
		tex.SetPixels(CameraTexture.GetPixels(OffsetX, OffsetY, size, size));
		tex.filterMode = FilterMode.Bilinear;
		tex.Apply();
		size = tex.width;
		OffsetX = tex.height;
		Texture2D temp = new Texture2D(OffsetX, size, tex.format, false);
		for (int i = 0; i < OffsetX; i++)
		{
			for (int j = 0; j < size; j++)
				temp.SetPixel(i, size-j-1, tex.GetPixel(size-j-1, i));
		}
		temp.Apply();
		tex = temp;
		return tex;
	}
}
