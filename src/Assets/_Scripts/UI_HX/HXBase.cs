/*
 * Builds a floor-plan view from an HXFile and loads the scene linked to a point when that point's
 * icon is clicked. CreatBase sizes the rect, loads the image and spawns one PointBase per point,
 * each wired to Icon_Click. Icon_Click finds the point's title in GlobalClass.HXLayout under this
 * object's name and starts LoadScene. LoadScene fetches and extracts a plan archive on a worker
 * thread, then loads the scene file's AssetBundle and adds the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;


[System.Serializable]
public struct HXFile {
	public byte[] HXImage;
	public string HXSize;
	public List<HXFPointInformation> Points;
	
	/// <summary>
	/// Sizes and positions are kept as text; for example, Vector2(3.5, 2) becomes "(3.500, 2.000)"
	/// and is read back through GlobalClass.StringToVector2.
	/// </summary>
	public HXFile (byte[] _hxImage, Vector2 _hxSize, List<HXFPointInformation> _points) {
		this.HXImage = _hxImage;
		this.HXSize = _hxSize.ToString ("0.000");
		this.Points = _points;
	}
}

[System.Serializable]
public struct HXFPointInformation {
	public string Position;
	public string Name;
	public string Text;
	public HXFPointInformation (Vector2 _position, string _name, string _text) {
		Position = _position.ToString ("0.000");
		Name = _name;
		Text = _text;
	}
}

public class HXBase : MonoBehaviour {
	public void CreatBase (HXFile hxfile) {
		RectTransform _rectTransform = GetComponent<RectTransform> ();
		_rectTransform.sizeDelta = GlobalClass.StringToVector2 (hxfile.HXSize);
		Texture2D t2 = new Texture2D (0, 0, TextureFormat.RGBA32, false);
		// If the bytes cannot be decoded the Image keeps its current sprite, and the points are
		// added anyway.
		if (t2.LoadImage (hxfile.HXImage, true)) {
			GetComponent<Image> ().sprite = ImageTool.CreatSprite (t2);
		}
		
		for (int i = 0; i < hxfile.Points.Count; i++) {
			HXFPointInformation _point = hxfile.Points [i];
			
			GameObject _pointBase = Instantiate (Resources.Load ("HX/PointBase")) as GameObject;
			_pointBase.transform.SetParent (_rectTransform, false);
			_pointBase.GetComponent<RectTransform> ().anchoredPosition = GlobalClass.StringToVector2 (_point.Position);
			_pointBase.name = _point.Name;
			_pointBase.transform.Find ("TextBG/Label").GetComponent<Text> ().text = _point.Text;
			_pointBase.GetComponent<ButtonClick> ().ButtonOnClick += Icon_Click;
		}
		Resources.UnloadUnusedAssets ();
	}
	
	public void Icon_Click (Button Btn) {
		string _title = Btn.transform.Find ("TextBG/Label").GetComponent<Text> ().text;
		// The first child node whose title attribute matches the label is used; each node must
		// have title and scene attributes.
		if (GlobalClass.HXLayout.Contains (name)) {
			XmlNodeList _datas = ((XmlNode)GlobalClass.HXLayout [name]).ChildNodes;
			foreach (XmlNode _node in _datas) {
				if (((XmlNode)_node.Attributes ["title"]).Value == _title) {
					
					StartCoroutine (LoadScene (((XmlNode)_node.Attributes ["scene"]).Value));
					break;
				}
				
			}
		}
	}
	
	/// <summary>
	/// Accepts a name only if it is not null, "." or "..", and contains no invalid file-name
	/// character and no slash of either kind, so it stays a single path segment.
	/// </summary>
	private static bool IsPlainFileName (string value) {
		if (value == null || value == "." || value == "..") {
			return false;
		}
		return value.IndexOfAny (System.IO.Path.GetInvalidFileNameChars ()) < 0
			&& value.IndexOf ('/') < 0 && value.IndexOf ('\\') < 0;
	}
	
	/// <summary>
	/// Resolves each entry against the target folder plus a trailing separator and returns false at
	/// the first entry that lands outside it. The separator keeps "/plans/AB" from matching
	/// "/plans/A".
	/// </summary>
	private static bool EntriesStayInside (string zipPath, string targetDir) {
		string root = System.IO.Path.GetFullPath (targetDir).TrimEnd ('/', '\\') + System.IO.Path.DirectorySeparatorChar;
		using (ZipFile _zip = new ZipFile (zipPath)) {
			foreach (ZipEntry _entry in _zip) {
				string full = System.IO.Path.GetFullPath (System.IO.Path.Combine (root, _entry.Name));
				if (!full.StartsWith (root, System.StringComparison.Ordinal)) {
					return false;
				}
			}
		}
		return true;
	}
	
	private IEnumerator LoadScene (string Number) {
		HXShare.Init.HidePanel ();  
		
		DataTable _dt = DataHelper.SelectSceneBySceneNumber (Number);
		
		
		if (_dt.Rows.Count > 0) {
			
			string filePath = GlobalClass.GetApp_FilePath () + "/" + _dt.Rows [0] ["scene_path"].ToString ();
			string url = "file://" + GlobalClass.EscapeURL (filePath);
			string Name = _dt.Rows [0] ["scene_number"].ToString ();
			
			// Role "5" may open only scenes whose scene_vip is "0"; any other role may open every
			// scene.
			if (UserDataHelper.Role != "5" || (UserDataHelper.Role == "5" && _dt.Rows [0] ["scene_vip"].ToString () == "0")) {
				
				UguiWaitingBox.Show ("加载场景...");
				string OldPlanName = NetPlanController.GetPlanName (Name);
				string OldPlanId = OldPlanName.Replace (Name, string.Empty);
				string DirPath = NetPlanController.GetPlanPath ();
				WWWForm _message = new WWWForm ();
				_message.AddField ("a", "userGetPlanOnce");
				_message.AddField ("scene_number", Name);
				_message.AddField ("id", OldPlanId);
				_message.AddField ("username", UserDataHelper.User_Name);
				
				
				var NetWorkObject = new WWW (GlobalClass.NetworkApi, _message);
				
				
				yield return NetWorkObject;
				
				if (string.IsNullOrEmpty (NetWorkObject.error)) {
					Debug.Log (NetWorkObject.text);
					yield return null;

					string NetText = NetWorkObject.text;
					// A reply of the form 1*name*base64 carries a new plan archive. Any other
					// first field skips the download and uses the plan already on disk.
					string[] Relusts = NetText.Split ('*');
					
					switch (Relusts [0]) {
						
						case "1":
							// The file work runs on a thread while the coroutine waits, and
							// exceptions are caught inside the action, so a failed download still
							// goes on to load the scene.
							yield return new WaitForThreadedTask(new System.Action(() =>
							                                                        {
								try {
									if (!IsPlainFileName (Relusts [1])) {
										return;
									}
									string ZipfilePath = DirPath + "/" + Relusts [1] + ".zip";
									string extractPath = DirPath + "/" + Name + Relusts [1];
									string pre = Relusts [0] + "*" + Relusts [1] + "*";
									byte[] Text;
									Text = System.Convert.FromBase64String (NetText.Replace (pre, string.Empty));
									System.IO.File.WriteAllBytes (ZipfilePath, Text);
									
									ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;
									
									try {
										
										if (!EntriesStayInside (ZipfilePath, extractPath)) {
											throw new System.IO.IOException ("Zip entry outside target folder");
										}
										FastZip _fastzip = new FastZip ();
										_fastzip.Password = UserDataHelper.Brand;
										_fastzip.ExtractZip (ZipfilePath, extractPath, null);
										
										
										// After a successful extract the zip is deleted and any
										// older plan folder is removed; on failure only the zip is
										// deleted.
										System.IO.File.Delete (ZipfilePath);
										//重新下载，才走这一步
										if (OldPlanName != string.Empty) {
											
											System.IO.Directory.Delete (DirPath + "/" + OldPlanName, true);
										}
										
										
									} catch {
										
										if (System.IO.File.Exists (ZipfilePath)) {
											System.IO.File.Delete (ZipfilePath);
										}
									}
								} catch {
									
								}
							}), System.Threading.ThreadPriority.Highest);
							
							break;
					}
				}
				
				
				// The name is read again so that a freshly extracted plan is the one loaded.
				string PlanName = NetPlanController.GetPlanName (Name);
				
				if (!string.IsNullOrEmpty (PlanName)) {
					PlanController.LoadNetPlanPath = NetPlanController.GetPlanPath () + "/" + PlanName;
				}
				
				using (WWW LoadFile = new WWW (url)) {
					
					yield return LoadFile;
					
					if (string.IsNullOrEmpty (LoadFile.error)) {
						MySceneFile msf = PressData.ByteToStruct (LoadFile.bytes);
						SendMessageToServer.SendSceneMessage (_dt.Rows [0] ["id"].ToString ());
						
						PeiZhuanController.SceneTemp = AssetBundle.LoadFromMemory (msf.AbByte);
						
						GlobalClass.OpenSceneName = Name;
						GlobalClass.HideSceneName = SceneManager.GetActiveScene ().name;
						
						// The scene is added to the loaded scenes, and HideSceneName keeps the
						// name of the scene that was active before.
						yield return SceneManager.LoadSceneAsync (Name, LoadSceneMode.Additive);
						
						
						
					} else {
						UguiMessageBox.Show ("提示", "文件不存在，请更新户型文件");
					}
				}
			} else {
				UguiMessageBox.Show ("提示", "这个场景是VIP场景，暂未向免费用户开放使用");
			}
		} else {
			UguiMessageBox.Show ("提示", "文件不存在");
		}
	}
}
