/*
 * Runs an interactive floor-plan editor in Unity. Each frame, Update sends mouse input to a
 * drawing, deleting or moving handler chosen by ToolState. All handlers share three lists. Each
 * PointData records the ids of the lines that meet at it, with direction 1 where the line starts
 * and -1 where it ends. Each LineData is a wall strip whose corner markers P0/P1 sit at its start
 * and P2/P3 at its end. After every edit, LineIntersection mitres the corners of lines that share
 * a point, and CutArea rebuilds every floor by chaining strip edges into closed loops. DrawWall
 * extrudes the strips into wall meshes, and Save/RestorePlan write and read lines and floors as
 * XML.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Dest.Math;
using System.Xml;


namespace DrawHome
{
    /// <summary>
    /// Must sit on a GameObject that has a Camera. DrawGLLine calls GetComponent&lt;Camera&gt;(),
    /// and OnPostRender is only invoked on camera objects.
    /// </summary>
    public class DrawController : MonoBehaviour
	{

		/// <summary>
		/// Set by the first instance's Start. Until then, SetToolState does nothing.
		/// </summary>
		public static DrawController Init;

		/// <summary>
		/// Selects which handler Update runs. Update resets it to None on multi-touch.
		/// </summary>
		public ToolsState ToolState = ToolsState.None;
		private Ray ray;
		private RaycastHit hit;
		/// <summary>
		/// During Brush, this is the point a new line starts from. During Move, it is the point
		/// being dragged. AlignmentPoint reads its position whenever IsMove is false, so it must be
		/// non-null before such a call.
		/// </summary>
		private PointData SelectPoint = null;
		private GameObject SelectDW = null;
		/// <summary>
		/// The line currently being drawn. It is added to Lines as soon as the drag first reaches
		/// terrain. It returns to null when the line is committed or discarded.
		/// </summary>
		private LineData TempLineData;
		/// <summary>
		/// The existing line that AlignmentPoint last snapped onto. If this is non-null when the
		/// button is released on terrain, the new line's end splits that line instead of creating a
		/// free endpoint.
		/// </summary>
		private LineData AdsorbentLineData;

		public Transform Canvas3D;

		public Material LineMaterial;
		public Material ScaleLineMaterial;
		public Material FloorMaterial;

		public List<PointData> Points = new List<PointData>();
		public List<LineData> Lines = new List<LineData>();
		public List<FloorData> Floors = new List<FloorData>();
		[Header("线条参数")]
		public float LineWidth = 0.5f;


		public Material mat;
		/// <summary>
		/// While true, OnPostRender draws the screen-space guide lines in GLLines. Brush and Move
		/// set it during a drag and clear it on release.
		/// </summary>
		private bool OpenDrawGLLine = false;
		private List<GLLineData> GLLines = new List<GLLineData>();

		public bool OpenInputWallLength;

		[Header("墙的高度")]
		public float WallHeight = 4;
		public Material BlockWallMaterial;
		public Material EditorWallMaterial;

		/// <summary>
		/// Separates a click on a door/window from a drag of it. It is set once the object has
		/// actually moved, and read on release.
		/// </summary>
		private bool IsDrag;
		private Vector2 DownPosition;
		private Vector3 OldHitPoint;

		/// <summary>
		/// Besides changing the tool, this turns line selection on only for Delete, so lines are
		/// pickable just in that mode.
		/// </summary>
		public static void SetToolState(ToolsState state)
		{
			if (Init != null)
			{
				Init.ToolState = state;
				if (state == ToolsState.Delete)
				{
					Init.UpdateLineSelect(true);
				}
				else
				{
					Init.UpdateLineSelect(false);
				}

			}



		}

		void Start()
        {
			if (Init == null)
			{
				Init = this;
			}
		}

		void UpdateLineSelect(bool enable)
		{
			for (int i = 0; i < Lines.Count; i++)
			{
				Lines[i].UpdateSelect(enable);
			}
		}

		/// <summary>
		/// The UI check comes first so that clicks on UI elements never edit the plan. A second
		/// touch cancels the current tool for the frame.
		/// </summary>
		void Update()
		{

			if (IPointerOverUI.Instance.IsPointerOverUIObject())
			{
				return;
			}

			if (Input.touchCount > 1)
			{
				ToolState = ToolsState.None;
				return;
			}
			switch (ToolState)
			{
				case ToolsState.None:
					break;
				case ToolsState.Brush:
					Brush();
					break;
				case ToolsState.Delete:
					Delete();
					break;
				case ToolsState.Move:
					Move();
					break;
			}
		}



		/// <summary>
		/// Runs in three phases. On press, it starts from an existing point, or creates and stores
		/// a new point on the terrain. While held, it snaps the cursor and stretches TempLineData
		/// toward it. On release, it commits, splits or discards the line.
		/// </summary>
		private void Brush()
		{
			if (Input.GetMouseButtonDown(0))
			{
				ray = CameraController.Init._MainCamera.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Point")))
				{
					SelectPoint = DataTools.GetPointDataForPoints(Points, hit.collider.gameObject);
				}
				else if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Terrain")))
				{
					PointData dataTop = new PointData(hit.point, Canvas3D);
					SelectPoint = dataTop;
					Points.Add(dataTop);
				}


			}
			else if (Input.GetMouseButton(0))
			{
				if (SelectPoint != null)
				{
					ray = CameraController.Init._MainCamera.ScreenPointToRay(Input.mousePosition);
					if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Point")))
					{
						// Hovering over the start point's own collider leaves the preview
						// unchanged. Hovering over any other point also updates nothing, because
						// the terrain test is the else branch.
						if (SelectPoint.PointGO == hit.collider.gameObject) return;
					}
					else if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Terrain")))
					{

						Vector3 endPositon = hit.point;
						// Snapping may also set AdsorbentLineData, which the release phase uses to
						// decide whether to split an existing line.
						endPositon = AlignmentPoint(endPositon);
						DrawGLLine(SelectPoint.Position, endPositon);
						OpenDrawGLLine = true;
						if (TempLineData == null)
						{
							TempLineData = new LineData(SelectPoint.Position, endPositon, LineMaterial, LineWidth, Canvas3D);
							Lines.Add(TempLineData);
						}
						else
						{
							TempLineData.CalculateVertices(SelectPoint.Position, endPositon, LineWidth);
						}


					}



				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				if (SelectPoint == null) return;
				OpenDrawGLLine = false;
				ray = CameraController.Init._MainCamera.ScreenPointToRay(Input.mousePosition);
				// Releasing on an existing point joins the new line to it, as long as that point
				// is not the one the drag started from.
				if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Point")))
				{

					if (TempLineData != null)
					{
						// The preview line has its collider and selection turned on only now, so
						// Delete and picking ignore it while it is being drawn.
						TempLineData.LineGO.GetComponent<MeshCollider>().enabled = true;
						TempLineData.LineGO.GetComponent<SelectableGO>().Enable = true;
						if (hit.collider.gameObject != SelectPoint.PointGO)
						{
							TempLineData.CalculateVertices(SelectPoint.Position, hit.collider.transform.position, LineWidth);
							// Direction 1 marks the start point of this line and -1 marks its end.
							// Move relies on this to know which end to update.
							SelectPoint.AddLine(TempLineData.Id, 1);
							DataTools.GetPointDataForPoints(Points, hit.collider.gameObject).AddLine(TempLineData.Id, -1);
							TempLineData.LineGO.GetComponent<SelectableGO>().Enable = true;

							// Both ends are mitred against their neighbours before CutArea reads
							// the corner markers to find floor loops.
							LineIntersection(TempLineData.StartPoint);
							LineIntersection(TempLineData.EndPoint);
							CutArea(Points);
							TempLineData = null;

						}
						else
						{
							// A drag that ends on its own start point produces no line. The line
							// is destroyed and removed, and the start point remains.
							Destroy(TempLineData.LineGO);
							Lines.Remove(TempLineData);
							TempLineData = null;
						}

					}

					SelectPoint = null;

				}
				else if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Terrain")))
				{

					Vector3 endPositon = hit.point;
					endPositon = AlignmentPoint(endPositon);

					// No terrain hit happened while the button was held, so there is nothing to
					// commit.
					if (TempLineData == null)
					{
						SelectPoint = null;
						return;
					}

					if (AdsorbentLineData != null)
                    {
						AddPointToLine(endPositon, AdsorbentLineData);
						return;
					}

					// The callback places the end at StartPoint + Direction * InputLength. For
					// example, if the line starts at (0,0,0) with direction (1,0,0) and the
					// entered length is 3, the end becomes (3,0,0). If a point already exists at
					// that position it is reused, otherwise a new end point is created.
					InputWallLength.Show(OpenInputWallLength,TempLineData.Length, (InputLength) => {
						endPositon = TempLineData.StartPoint + TempLineData.Direction * InputLength;
						SelectPoint.AddLine(TempLineData.Id, 1);
						PointData data = DataTools.GetPointDataForPoints(Points, endPositon);
						bool isJion = true;
						if (data == null)
						{
							isJion = false;
							data = new PointData(endPositon, TempLineData.Id, -1, Canvas3D);
							Points.Add(data);
						}
						else
						{
							data.AddLine(TempLineData.Id, -1);
						}
						TempLineData.LineGO.GetComponent<SelectableGO>().Enable = true;
						TempLineData.CalculateVertices(SelectPoint.Position, endPositon, LineWidth);
						LineIntersection(TempLineData.StartPoint);
						// The end is mitred only when it joined an existing point. A new point has
						// only this one line, so there is no neighbour to mitre against.
						if (isJion)
						{
							LineIntersection(TempLineData.EndPoint);
						}
						CutArea(Points);
						TempLineData = null;
						SelectPoint = null;
					});


				}
			}
		}


		/// <summary>
		/// Replaces ColliderLineData with two lines, ANew from its start to endPositon and BNew
		/// from endPositon to its end. A new centre point joins ANew's end, BNew's start and the
		/// drawn line's end. The split line's id is removed from its original endpoints before that
		/// line is destroyed. All four affected positions are then re-mitred, and the floors are
		/// rebuilt.
		/// </summary>
		private void AddPointToLine(Vector3 endPositon, LineData ColliderLineData)
		{
			PointData StartPointData = DataTools.GetPointDataForPoints(Points, ColliderLineData.StartPoint);
			PointData EndPointData = DataTools.GetPointDataForPoints(Points, ColliderLineData.EndPoint);

			LineData ANew = new LineData(StartPointData.Position, endPositon, LineMaterial, LineWidth, Canvas3D);
			LineData BNew = new LineData(endPositon, EndPointData.Position, LineMaterial, LineWidth, Canvas3D);

			Lines.Add(ANew);
			Lines.Add(BNew);

			TempLineData.LineGO.GetComponent<SelectableGO>().Enable = true;
			ANew.LineGO.GetComponent<SelectableGO>().Enable = true;
			BNew.LineGO.GetComponent<SelectableGO>().Enable = true;

			// The constructor registers the drawn line as ending here (-1). The next two calls add
			// BNew as starting here and ANew as ending here.
			PointData CenterPointData = new PointData(endPositon, TempLineData.Id, -1, Canvas3D);

			CenterPointData.AddLine(BNew.Id, 1);
			CenterPointData.AddLine(ANew.Id, -1);
			Points.Add(CenterPointData);

			SelectPoint.AddLine(TempLineData.Id, 1);
			StartPointData.AddLine(ANew.Id, 1);
			EndPointData.AddLine(BNew.Id, -1);

			DeletePointLine(StartPointData, ColliderLineData.Id);
			DeletePointLine(EndPointData, ColliderLineData.Id);

			TempLineData.CalculateVertices(SelectPoint.Position, endPositon, LineWidth);

			Destroy(ColliderLineData.LineGO);
			Lines.Remove(ColliderLineData);

			LineIntersection(TempLineData.StartPoint);
			// Putting the line on the "Line" layer lets Delete's raycast find it later.
			TempLineData.LineGO.layer = LayerMask.NameToLayer("Line");
			TempLineData.LineGO.GetComponent<MeshCollider>().enabled = true;
			LineIntersection(TempLineData.EndPoint);
			LineIntersection(StartPointData.Position);
			LineIntersection(EndPointData.Position);
			CutArea(Points);
			TempLineData = null;
			SelectPoint = null;

			Debug.Log(ColliderLineData.Id+"    UPLine");
		}



		/// <summary>
		/// Snaps a raw terrain hit. First, while drawing, a coordinate within 0.1 of the start
		/// point's x or z is aligned to it. Next, any other point within 0.2 captures the cursor
		/// outright. Otherwise, x is aligned within 0.2 and z within 0.1 of each point's
		/// coordinates. Finally, while drawing, a line within 0.1 of the raw hit pulls the cursor
		/// to the foot of the perpendicular, and that line becomes AdsorbentLineData. For example,
		/// with the start at (0,0,0), a hit at (2,0,0.05) becomes (2,0,0).
		/// </summary>
		private Vector3 AlignmentPoint(Vector3 focusPosition,bool IsMove = false)
		{
			
			Vector3 worldPos = focusPosition;

			if (!IsMove)
			{
				if (Mathf.Abs(focusPosition.x - SelectPoint.Position.x) < 0.1f)
				{
					focusPosition = new Vector3(SelectPoint.Position.x,worldPos.y, worldPos.z);
				}
				if (Mathf.Abs(focusPosition.z - SelectPoint.Position.z) < 0.1f)
				{
					focusPosition = new Vector3(worldPos.x, worldPos.y, SelectPoint.Position.z);
				}
			}

			for (int i = 0; i < Points.Count; i++)
			{
				
				if (Points[i] != SelectPoint)
				{
					// An exact point capture returns immediately and clears any line snap, so
					// joining an existing point always wins over splitting a line.
					if (Vector3.Distance(Points[i].Position, focusPosition) < 0.2f)
					{
						focusPosition = Points[i].Position;
						AdsorbentLineData = null;

						return focusPosition;
					}

					if (Mathf.Abs(focusPosition.x - Points[i].Position.x) < 0.2f)
					{
						focusPosition = new Vector3(Points[i].Position.x, focusPosition.y, focusPosition.z);
					}
					if (Mathf.Abs(focusPosition.z - Points[i].Position.z) < 0.1f)
					{
						focusPosition = new Vector3(focusPosition.x, focusPosition.y, Points[i].Position.z);
					}

				}


			}

			AdsorbentLineData = null;
			if (!IsMove)
            {
				
				// Line snapping tests the unsnapped worldPos and replaces any axis alignment done
				// above. When several lines are within 0.1, the last one in Lines wins.
				for (int i = 0; i < Lines.Count; i++)
				{
					if (Lines[i] != TempLineData)
					{
						if (Lines[i].pointToLine(worldPos) < 0.1f)
						{
							Debug.Log("吸附线：" + Lines[i].Id);
							AdsorbentLineData = Lines[i];
							focusPosition = Lines[i].GetFootOfPerpendicular(worldPos);
						}
					}
				}
			}
			

			return focusPosition;

		}

		/// <summary>
		/// GL draws after the camera renders. LoadPixelMatrix makes the vertices screen pixel
		/// coordinates, which matches the values DrawGLLine stores. Nothing is drawn when mat is
		/// null.
		/// </summary>
		void OnPostRender()
		{
			if (!OpenDrawGLLine) return;
			if (mat != null)
			{
				GL.PushMatrix();
				mat.SetPass(0);
				GL.wireframe = true;
				GL.LoadPixelMatrix();

				GL.Color(Color.blue);
				GL.Begin(GL.LINES);
				for (int i = 0; i < GLLines.Count; i++)
				{
					GL.Vertex3(GLLines[i].StartPosition.x, GLLines[i].StartPosition.y, GLLines[i].StartPosition.z);
					GL.Vertex3(GLLines[i].EndPosition.x, GLLines[i].EndPosition.y, GLLines[i].EndPosition.z);
				}
				GL.End();
				GL.PopMatrix();
				GL.wireframe = false;
			}
		}

		/// <summary>
		/// Rebuilds GLLines in screen space. If the start and end share an exact pixel x or y, a
		/// full-height or full-width guide is added through them. Then, for every other point whose
		/// screen x or y is within 0.3 pixels of the end, a guide runs from that point to the end's
		/// column or row.
		/// </summary>
		void DrawGLLine(Vector3 StartPositon, Vector3 EndPosition)
		{
			GLLines.Clear();

			Vector2 sPotion = GetComponent<Camera>().WorldToScreenPoint(StartPositon);
			Vector2 ePotion = GetComponent<Camera>().WorldToScreenPoint(EndPosition);
			if (sPotion.x == ePotion.x)
			{
				GLLines.Add(new GLLineData(new Vector3(sPotion.x, 0, 0), new Vector3(ePotion.x, Screen.height, 0)));
			}
			else if (sPotion.y == ePotion.y)
			{
				GLLines.Add(new GLLineData(new Vector3(0, sPotion.y, 0), new Vector3(Screen.width, ePotion.y, 0)));
			}

			List<GLLineData> Temps = new List<GLLineData>();
			List<GLLineData> Tags = new List<GLLineData>();
			for (int i = 0; i < Points.Count; i++)
			{
				if (Points[i] == SelectPoint) continue;

				Vector2 position = GetComponent<Camera>().WorldToScreenPoint(Points[i].Position);
				if (Mathf.Abs(ePotion.x - position.x) < 0.3f)
				{
					GLLineData data = new GLLineData(position, new Vector3(position.x, ePotion.y, 0));
					Temps.Add(data);
					Tags.Add(data);
				}

				if (Mathf.Abs(ePotion.y - position.y) < 0.3f)
				{
					GLLineData data = new GLLineData(position, new Vector3(ePotion.x, position.y, 0));
					Temps.Add(data);
					Tags.Add(data);
				}
			}

			// For each pair of candidate guides that GLLineData.CheckCrose rejects, the guide that
			// GLLineData.MaxLenght returns is removed from Temps. Tags keeps the full set so that
			// the pairs stay stable while Temps shrinks.
			for (int t = 0; t < Tags.Count - 1; t++)
			{
				for (int k = t + 1; k < Tags.Count; k++)
				{
					if (!GLLineData.CheckCrose(Tags[t], Tags[k]))
					{
						Temps.Remove(GLLineData.MaxLenght(Tags[t], Tags[k]));
					}
				}


			}

			for (int t = 0; t < Temps.Count; t++)
			{
				GLLines.Add(Temps[t]);
			}
		}


		/// <summary>
		/// Mitres every line that starts or ends at point. The Vector3 == comparison is Unity's
		/// approximate equality. IsReverse records whether a line ends here. The lines are ordered
		/// by DataTools.SortingLine, and each neighbour pair, including the last paired with the
		/// first, has facing strip edges intersected. A single line keeps its corners.
		/// </summary>
		private void LineIntersection(Vector3 point)
		{
			List<LineData> LinedatasC = new List<LineData>();
			for (int i = 0; i < Lines.Count; i++)
			{
				if (Lines[i].StartPoint == point)
				{
					Lines[i].IsReverse = false;
					LinedatasC.Add(Lines[i]);
				}
				else if (Lines[i].EndPoint == point)
				{
					Lines[i].IsReverse = true;
					LinedatasC.Add(Lines[i]);
				}
			}
			LinedatasC = DataTools.SortingLine(LinedatasC);
			// With two lines, the pairs are (L0,L1) and (L1,L0), so both sides of the joint get
			// mitred.
			if (LinedatasC.Count >= 2)
			{
				for (int k = 0; k < LinedatasC.Count; k++)
				{
					LineData Adate = LinedatasC[k];
					LineData BData;
					if (k == LinedatasC.Count - 1)
					{
						BData = LinedatasC[0];
					}
					else
					{
						BData = LinedatasC[k + 1];
					}
					if (!Adate.IsReverse)
					{
						// A line starting here uses its P0-P3 edge and moves corner P0. A line
						// ending here uses P2-P1 and moves P2. For B, the opposite side is used:
						// P1-P2 with corner P1, or P3-P0 with corner P3.
						Vector3 A1 = Adate.P0WorldPosition;
						Vector3 A2 = Adate.P3WorldPosition;
						if (!BData.IsReverse)
						{
							Vector3 B1 = BData.P1WorldPosition;
							Vector3 B2 = BData.P2WorldPosition;
							Vector3 insPoint;
							if (LineData.IntersectionPoint(A1, A2, B1, B2, out insPoint))
							{
								Adate.P0.transform.position = insPoint;
								BData.P1.transform.position = insPoint;
							}
							else
							{
								// If the edges do not intersect, the corners return to their
								// unmitred positions through ResetPosition.
								Adate.ResetPosition("P0");
								BData.ResetPosition("P1");
							}
						}
						else
						{
							Vector3 B1 = BData.P3WorldPosition;
							Vector3 B2 = BData.P0WorldPosition;
							Vector3 insPoint;
							if (LineData.IntersectionPoint(A1, A2, B1, B2, out insPoint))
							{
								Adate.P0.transform.position = insPoint;
								BData.P3.transform.position = insPoint;
							}
							else
							{
								Adate.ResetPosition("P0");
								BData.ResetPosition("P3");
							}
						}
					}
					else
					{

						Vector3 A1 = Adate.P2WorldPosition;
						Vector3 A2 = Adate.P1WorldPosition;
						if (!BData.IsReverse)
						{
							Vector3 B1 = BData.P1WorldPosition;
							Vector3 B2 = BData.P2WorldPosition;
							Vector3 insPoint;
							if (LineData.IntersectionPoint(A1, A2, B1, B2, out insPoint))
							{
								Adate.P2.transform.position = insPoint;
								BData.P1.transform.position = insPoint;
							}
							else
							{
								Adate.ResetPosition("P2");
								BData.ResetPosition("P1");
							}
						}
						else
						{
							Vector3 B1 = BData.P3WorldPosition;
							Vector3 B2 = BData.P0WorldPosition;
							Vector3 insPoint;
							if (LineData.IntersectionPoint(A1, A2, B1, B2, out insPoint))
							{
								Adate.P2.transform.position = insPoint;
								BData.P3.transform.position = insPoint;
							}
							else
							{
								Adate.ResetPosition("P2");
								BData.ResetPosition("P3");
							}
						}

					}
					// The meshes are rebuilt from the moved corner transforms. The markers alone
					// do not change the rendered strip.
					Adate.ChangeVertices();
					BData.ChangeVertices();

				}
			}



		}

		/// <summary>
		/// Discards and recreates every floor from the current strip geometry, not only the part
		/// that changed. PointList is used only for logging; containment tests inside GetPolygons
		/// read the Points field.
		/// </summary>
		private void CutArea(List<PointData> PointList)
		{
			Debug.Log("pointcount:" + PointList.Count);

			List<LineStruct> AllLines = new List<LineStruct>();
			for (int i = 0; i < Lines.Count; i++)
			{
				// Each wall contributes its two long edges, P0-P3 and P1-P2. These are taken from
				// the mitred corner transforms, so loops close where neighbouring edges meet at
				// shared corners.
				AllLines.Add(new LineStruct(Lines[i].P0.transform.position, Lines[i].P3.transform.position));
				AllLines.Add(new LineStruct(Lines[i].P1.transform.position, Lines[i].P2.transform.position));
			}

			Debug.Log("所有内外边总数：" + AllLines.Count);
			List<List<Vector3>> polygons = GetPolygons(AllLines);
			Debug.Log("查找到的回路个数：" + polygons.Count);
			for (int i = 0; i < Floors.Count; i++)
			{
				Floors[i].Destroy();
			}
			Floors.Clear();
			for (int i = 0; i < polygons.Count; i++)
			{

				Floors.Add(new FloorData(polygons[i], Canvas3D, FloorMaterial));
			}


		}

		/// <summary>
		/// Pulls loops from the end of the list until every segment is consumed. The loop counter
		/// drops by the number of segments each GetPolygon call removed. It then discards any loop
		/// that contains, in XZ, a point joined to more than one line. For a single square room,
		/// the outer outline encloses the wall-centre corner points and is dropped, while the inner
		/// floor loop is kept.
		/// </summary>
		private List<List<Vector3>> GetPolygons(List<LineStruct> lines)
		{
			List<List<Vector3>> polygons = new List<List<Vector3>>();
			int lineCount;
			for (int i = lines.Count - 1; i >= 0; i -= lineCount)
			{
				List<Vector3> polygon = GetPolygon(ref lines, out lineCount);
				if (polygon != null)
				{
					polygons.Add(polygon);
				}
				Debug.Log("删除线段条数：" + lineCount);
				Debug.Log("剩余线段条数：" + lines.Count);
			}


			for (int i = polygons.Count - 1; i >= 0; i--)
			{
				Vector2[] ss = new Vector2[polygons[i].Count];
				for (int j = 0; j < polygons[i].Count; j++)
				{
					ss[j] = new Vector2(polygons[i][j].x, polygons[i][j].z);
				}
				Polygon2 polygon2 = new Polygon2(ss);
				for (int k = 0; k < Points.Count; k++)
				{
					if (Points[k].LinesCount > 1)
					{
						if (polygon2.ContainsSimple(new Vector2(Points[k].Position.x, Points[k].Position.z)))
						{
							polygons.RemoveAt(i);
							break;
						}
					}

				}

			}
			return polygons;
		}

		/// <summary>
		/// Starts from the last segment a-b and walks from b through any remaining segment that
		/// shares that endpoint, in either orientation, until one leads back to a. If the walk gets
		/// stuck, it walks on from a to use up the rest of the open chain and returns null.
		/// lineCount reports how many segments were removed either way.
		/// </summary>
		private List<Vector3> GetPolygon(ref List<LineStruct> lines, out int lineCount)

		{
			List<Vector3> polygon = new List<Vector3>();
			//提取末尾点和头
			Vector3 a = lines[lines.Count - 1].Start;
			Vector3 b = lines[lines.Count - 1].End;
			polygon.Add(a);
			polygon.Add(b);
			lines.RemoveAt(lines.Count - 1);
			lineCount = 1;
			bool isOk = true;
			
			bool end = false;
			while (!end)
			{

				if (isOk)
				{
					
					// Vector3.up serves as the sentinel meaning no segment matched on this pass.
					Vector3 temp = Vector3.up;
					for (int i = lines.Count - 1; i >= 0; i--)
					{
						if (lines[i].Start == b)
						{
							temp = lines[i].End;
							if (lines[i].End != a)
							{
								b = temp;
								polygon.Add(temp);
							}
							else
							{

								end = true;
							}

							lines.RemoveAt(i);
							lineCount++;
							break;
						}
						if (lines[i].End == b)
						{
							temp = lines[i].Start;
							if (lines[i].Start != a)
							{
								b = temp;
								polygon.Add(temp);
							}
							else
							{
								end = true;
							}

							lines.RemoveAt(i);
							lineCount++;
							break;
						}
					}

					// The forward walk failed, so the next passes extend from a instead to remove
					// the rest of this open chain.
					if (temp == Vector3.up)
					{
						isOk = false;
					}

				}
				else
				{
					Vector3 temp = Vector3.up;
					for (int i = lines.Count - 1; i >= 0; i--)
					{
						if (lines[i].Start == a)
						{
							temp = lines[i].End;
							a = temp;
							polygon.Add(temp);
							lines.RemoveAt(i);
							lineCount++;
							break;
						}
						if (lines[i].End == a)
						{
							temp = lines[i].Start;
							a = temp;
							polygon.Add(temp);
							lines.RemoveAt(i);
							lineCount++;
							break;
						}
					}
					if (temp == Vector3.up)
					{
						isOk = false;
						end = true;
					}
				}
			}
			if (isOk)
			{
				return polygon;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Hands the edge to each line's HideLength.
		/// </summary>
		private void HideLineLength(LineStruct line)
		{
			for (int i = 0; i < Lines.Count; i++)
			{
				Lines[i].HideLength(line.Start, line.End);
			}
		}

		/// <summary>
		/// Checks one category per press, in priority order: a door/window is destroyed, else a
		/// point, else a line.
		/// </summary>
		private void Delete()
		{
			if (Input.GetMouseButtonDown(0))
			{
				ray = CameraController.Init._MainCamera.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("DoorAndWindow")))
				{
					Destroy(hit.collider.gameObject);
				}
				else
				if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Point")))
				{
					DeletePoint(hit.collider.gameObject);
				}
				else if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Line")))
				{
					DeleteLine(hit.collider.gameObject);
				}


			}
		}

		/// <summary>
		/// Removes the point, then each line that starts or ends at it. object.Equals on Vector3
		/// means exact component equality here. Lines are removed back to front so RemoveAt keeps
		/// the indices valid, and the far end of each removed line is re-mitred. Any point left
		/// with exactly one line has that line's corners reset at it. The floors are then rebuilt.
		/// </summary>
		private void DeletePoint(GameObject PointGO)
		{

			PointData tempPointData = DataTools.GetPointDataForPoints(Points, hit.collider.gameObject);
			Vector3 NearPoint;
			Points.Remove(tempPointData);
			Destroy(hit.collider.gameObject);

			//从数据列表删除
			for (int i = Lines.Count - 1; i >= 0; i--)
			{
				if (object.Equals(Lines[i].StartPoint, tempPointData.Position))
				{

					NearPoint = Lines[i].EndPoint;
					DeletePointLine(Lines[i].Id);
					Destroy(Lines[i].LineGO);
					Lines.RemoveAt(i);
					LineIntersection(NearPoint);
				}
				else if (object.Equals(Lines[i].EndPoint, tempPointData.Position))
				{

					NearPoint = Lines[i].StartPoint;
					DeletePointLine(Lines[i].Id);
					Destroy(Lines[i].LineGO);
					Lines.RemoveAt(i);
					LineIntersection(NearPoint);
				}
			}
			for (int i = 0; i < Points.Count; i++)
			{
				if (Points[i].Lines.Count == 1)
				{
					LineData data = DataTools.GetLineDataForId(Lines, Points[i].Lines[0].Id);
					data.ResetPointVertices(Points[i].Position);
				}
			}
			CutArea(Points);
		}

		/// <summary>
		/// Strips the line id from every point's line list.
		/// </summary>
		private void DeletePointLine(int Id)
		{
			for (int i = 0; i < Points.Count; i++)
			{
				DeletePointLine(Points[i], Id);
			}
		}

		/// <summary>
		/// Removes at most one matching entry per point.
		/// </summary>
		private void DeletePointLine(PointData Point, int Id)
		{
			for (int i = Point.Lines.Count - 1; i >= 0; i--)
			{
				if (Point.Lines[i].Id == Id)
				{
					Point.Lines.RemoveAt(i);
					break;
				}
			}
		}



		/// <summary>
		/// Removes the line, then updates its two endpoint points, which are found by exact
		/// position and counted by t. A point left with one line gets that line's end squared off.
		/// A point left with several lines is re-mitred. A point left with none stays in Points.
		/// Floors are rebuilt at the end.
		/// </summary>
		private void DeleteLine(GameObject LineGO)
		{
			LineData data = DataTools.GetLineDataForGO(Lines, LineGO);
			Vector3 StartPositon = data.StartPoint;
			Vector3 EndPositon = data.EndPoint;

			Destroy(data.LineGO);
			Lines.Remove(data);

			int t = 0;

			for (int i = 0; i < Points.Count; i++)
			{
				if (t == 2)
				{
					break;
				}
				if (object.Equals(Points[i].Position, StartPositon) || object.Equals(Points[i].Position, EndPositon))
				{
					DeletePointLine(Points[i], data.Id);
					t++;
					if (Points[i].Lines.Count == 1)
					{
						LineData temLineData = DataTools.GetLineDataForId(Lines, Points[i].Lines[0].Id);
						temLineData.ResetPointVertices(Points[i].Position);
					}
					else if (Points[i].Lines.Count > 1)
					{

						Debug.Log(Points[i].Lines.Count);
						LineIntersection(Points[i].Position);
					}
				}

			}



			CutArea(Points);

		}


		/// <summary>
		/// A press picks a door/window first, otherwise a point. Dragging a door/window slides it
		/// along its parent wall. Dragging a point moves it together with the ends of its lines.
		/// Floors are recomputed only on release, not on every frame of the drag.
		/// </summary>
		private void Move()
		{
			if (Input.GetMouseButtonDown(0))
			{
				ray = CameraController.Init._MainCamera.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("DoorAndWindow")))
				{
					SelectDW = hit.collider.gameObject;
					return;
				}
				else
				if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Point")))
				{
					SelectPoint = DataTools.GetPointDataForPoints(Points, hit.collider.gameObject);
					OldHitPoint = SelectPoint.Position;
				}

			}
			else if (Input.GetMouseButton(0))
			{
				if (SelectDW != null && MouseInput.MousePositionDatle != Vector2.zero)
				{
					IsDrag = true;
					// A door/window's parent is its wall's line GameObject, which finds the
					// LineData that constrains it.
					LineData temLine = DataTools.GetLineDataForGO(Lines, SelectDW.transform.parent.gameObject);
					ray = CameraController.Init._MainCamera.ScreenPointToRay(Input.mousePosition);
					if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Terrain")))
					{
						Vector3 MouseLocaPosition = temLine.GetFootOfPerpendicular(hit.point);
						Vector3 DWpositon = temLine.LineGO.transform.InverseTransformPoint(MouseLocaPosition);
						float DW_halfMath = SelectDW.transform.GetChild(0).localScale.x;
						// Limits local x to ±(Length - 0.1 - childScaleX)/2. For example, with a
						// 4-unit wall and child x scale 1, the range is ±1.45.
						float maxX = Mathf.Clamp(DWpositon.x, -((temLine.Length - 0.1f - DW_halfMath) * 0.5f), ((temLine.Length - 0.1f - DW_halfMath) * 0.5f));
						SelectDW.transform.localPosition = new Vector3(maxX, DWpositon.y, DWpositon.z);

					}
				}

				if (SelectPoint == null) return;
				ray = CameraController.Init._MainCamera.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Terrain")))
				{

					OpenDrawGLLine = true;
					Vector3 MouseWordPosition = hit.point;
					// IsMove skips alignment to the selected point and snapping onto lines. Only
					// other points can capture or align the cursor.
					MouseWordPosition = AlignmentPoint(MouseWordPosition,true);
					SelectPoint.PointGO.transform.position = MouseWordPosition;
					SelectPoint.Position = MouseWordPosition;

					for (int i = 0; i < SelectPoint.Lines.Count; i++)
					{
						LineData data = DataTools.GetLineDataForId(Lines, SelectPoint.Lines[i].Id);
						// Direction 1 means the line starts at this point, so StartPoint follows
						// it. Otherwise EndPoint does. Both ends are re-mitred because the line's
						// angle changed at both joints.
						if (SelectPoint.Lines[i].Direction == 1)
						{
							data.StartPoint = SelectPoint.Position;
							data.CalculateVertices(data.StartPoint, data.EndPoint, LineWidth);
							LineIntersection(data.StartPoint);
							LineIntersection(data.EndPoint);
							DrawGLLine(data.EndPoint, SelectPoint.Position);
						}
						else
						{


							data.EndPoint = SelectPoint.Position;
							data.CalculateVertices(data.StartPoint, data.EndPoint, LineWidth);
							LineIntersection(data.StartPoint);
							LineIntersection(data.EndPoint);
							DrawGLLine(data.StartPoint, SelectPoint.Position);

						}


					}
				}



			}
			else if (Input.GetMouseButtonUp(0))
			{
				//Move End
				if (SelectPoint != null)
				{
					OpenDrawGLLine = false;
					CutArea(Points);
					SelectPoint = null;
				}
				if (SelectDW != null)
				{
					// A press and release without movement counts as a click and changes the
					// door/window state instead.
					if (!IsDrag)
					{
						DWTools.ChangeDWState(SelectDW.transform);
					}

					IsDrag = false;
					SelectDW = null;
				}
			}
		}

		/// <summary>
		/// Destroys every point, line and floor and empties all three lists.
		/// </summary>
		public void ClearCanvas()
		{
			for (int i = 0; i < Points.Count; i++)
			{
				Points[i].Destroy();

			}
			Points.Clear();

			for (int i = 0; i < Lines.Count; i++)
			{
				Lines[i].Destroy();
			}
			Lines.Clear();

			for (int i = 0; i < Floors.Count; i++)
			{
				Floors[i].Destroy();
			}
			Floors.Clear();
		}


		/// <summary>
		/// Builds wall geometry from every line. Each line gets a top face and two side faces. A
		/// cap is added at any endpoint whose point has only one line. This requires a PointData to
		/// exist at each line end position.
		/// </summary>
		public void DrawWall()
		{

			for (int i = 0; i < Lines.Count; i++)
			{
				DrawUpWall(Lines[i]);
				DrawEditorWall(Lines[i]);
				if (DataTools.GetPointDataForPoints(Points, Lines[i].StartPoint).LinesCount == 1)
				{
					DrawBackWall(Lines[i].P1.transform.position, Lines[i].P0.transform.position);
				}
				if (DataTools.GetPointDataForPoints(Points, Lines[i].EndPoint).LinesCount == 1)
				{
					DrawBackWall(Lines[i].P3.transform.position, Lines[i].P2.transform.position);

				}

			}
		}

		private void DrawUpWall(LineData lineData)
		{

			// The top face is the strip's four corners lifted by WallHeight.
			Vector3[] vs = new Vector3[]{

					lineData.P0.transform.position+Vector3.up*WallHeight,
					lineData.P1.transform.position+Vector3.up*WallHeight,
					lineData.P2.transform.position+Vector3.up*WallHeight,
					lineData.P3.transform.position+Vector3.up*WallHeight,
					};

			WallData wallBlock = new WallData(vs, BlockWallMaterial, WallData.WallType.Block, Canvas3D);
		}

		private void DrawEditorWall(LineData lineData)
		{

			// The left face runs along P0-P3 and the right face along P2-P1. Each is ordered
			// bottom, top, top, bottom.
			Vector3[] l = new Vector3[]{
					lineData.P0.transform.position,
					lineData.P0.transform.position+Vector3.up*WallHeight,
					lineData.P3.transform.position+Vector3.up*WallHeight,
					lineData.P3.transform.position

			};



			Vector3[] r = new Vector3[]{
					lineData.P2.transform.position,
					lineData.P2.transform.position+Vector3.up*WallHeight,
					lineData.P1.transform.position+Vector3.up*WallHeight,
					lineData.P1.transform.position
			};

			WallData leftData = new WallData(l, EditorWallMaterial, WallData.WallType.Editor, Canvas3D);
			WallData rightData = new WallData(r, EditorWallMaterial, WallData.WallType.Editor, Canvas3D);
		}

		/// <summary>
		/// A vertical quad across a free line end, from p0 to p1, with the same bottom, top, top,
		/// bottom order.
		/// </summary>
		private void DrawBackWall(Vector3 p0, Vector3 p1)
		{
			Vector3[] vs = new Vector3[]{

					p0,
					p0+Vector3.up*WallHeight,
					p1+Vector3.up*WallHeight,
					p1,
					};


			WallData wallBlock = new WallData(vs, BlockWallMaterial, WallData.WallType.Block, Canvas3D);

		}

		/// <summary>
		/// Shows or hides every line's length display.
		/// </summary>
		public void LengthState(bool state)
		{
			for (int i = 0; i < Lines.Count; i++)
			{
				Lines[i].LengthSH(state);
			}
		}

		public void Save()
		{
			// The id is "DH" plus a timestamp to the second plus a random number from 0 to 999,
			// since the integer Random.Range excludes its maximum. It also becomes
			// GlobalClass.OpenSceneName.
			string id = "DH"+DateTime.Now.ToString("yyyyMMddHHmmss") + UnityEngine.Random.Range(0, 1000).ToString();

			string path = GlobalClass.GetUser_FilePath() + "/DHPlan/" + id + ".xml";
			GlobalClass.OpenSceneName = id;
			if (!System.IO.Directory.Exists(GlobalClass.GetUser_FilePath() + "/DHPlan"))
			{
				System.IO.Directory.CreateDirectory(GlobalClass.GetUser_FilePath() + "/DHPlan");
			}

			// Points are not written. RestorePlan recreates them from line endpoints.
			string str = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note>";

			for (int i = 0; i < Lines.Count; i++)
			{
				str += Lines[i].GetXMLString();
			}

			for (int k = 0; k < Floors.Count; k++)
			{
				str += Floors[k].GetXMLString();
			}

			str += "</note>";

			System.IO.File.WriteAllText(path, str);

		}

		/// <summary>
		/// Destroys only the point GameObjects and empties Points. Lines and floors stay.
		/// </summary>
		public void DeletePoints()
		{
			for (int i = 0; i < Points.Count; i++)
			{
				Destroy(Points[i].PointGO);
			}
			Points.Clear();
		}

		/// <summary>
		/// Appends to the current lists without clearing them. For each line node, it creates the
		/// line, reuses or creates its endpoint points with directions 1 and -1, and mitres once
		/// more than one line exists. The line's child nodes become door/window instances under it.
		/// Floors are rebuilt from their saved vertices, not through CutArea.
		/// </summary>
		public void RestorePlan(string Id)
		{
			XmlDocument xml = new XmlDocument();
			// A null XmlResolver stops the document from resolving external resources while
			// loading.
			xml.XmlResolver = null;
			xml.Load(GlobalClass.GetUser_FilePath() +"/DHPlan/"+ Id + ".xml");
			XmlNodeList note_List = xml.SelectSingleNode("note").ChildNodes;
			foreach (XmlNode note in note_List)
			{
				switch (note.Name)
				{
					case "line":
						Vector3 startPoint = GlobalClass.StringToVector3(note.Attributes["startPoint"].Value);
						Vector3 endPoint = GlobalClass.StringToVector3(note.Attributes["endPoint"].Value);
						LineData lineData = new LineData(startPoint, endPoint, LineMaterial, LineWidth, Canvas3D);
						Lines.Add(lineData);
						PointData startData = DataTools.GetPointDataForPoints(Points, startPoint);
						if (startData == null) Points.Add(new PointData(startPoint, lineData.Id, 1, Canvas3D)); else startData.AddLine(lineData.Id, 1);
						PointData endData = DataTools.GetPointDataForPoints(Points, endPoint);
						if (endData == null) Points.Add(new PointData(endPoint, lineData.Id, -1, Canvas3D)); else endData.AddLine(lineData.Id, -1);
						if (Lines.Count > 1)
						{
							LineIntersection(lineData.StartPoint);
							LineIntersection(lineData.EndPoint);
						}

						XmlNodeList child_List = note.ChildNodes;
						foreach (XmlNode child in child_List)
						{
							string name = child.Attributes["name"].Value;
							// The part of the name before the first '-' selects the prefab under
							// Resources/DW. The full name is kept on the instance.
							string pathName = name.Split('-')[0];

							Vector3 position = GlobalClass.StringToVector3(child.Attributes["position"].Value);
							Vector3 rotate = GlobalClass.StringToVector3(child.Attributes["rotate"].Value);
							Vector3 scale = GlobalClass.StringToVector3(child.Attributes["scale"].Value);
							GameObject go = Instantiate(Resources.Load("DW/" + pathName)) as GameObject;
							go.name = name;
							go.transform.SetParent(lineData.LineGO.transform, false);
							go.transform.localPosition = position;
							go.transform.localRotation = Quaternion.Euler(rotate);
							go.transform.localScale = scale;

							DWTools.AngleDWName(go.transform);

						}
						break;
					case "floor":
						int index = 0;
						bool isChild = true;
						List<Vector3> ss = new List<Vector3>();

						// Reads vertices0, vertices1 and so on until the first missing index. For
						// example, attributes vertices0 to vertices3 give four vertices, and the
						// loop stops at index 4.
						while (isChild)
						{
							if (note.Attributes["vertices" + index] != null)
							{
								ss.Add(GlobalClass.StringToVector3(note.Attributes["vertices" + index].Value));
							}
							else
							{
								isChild = false;
							}
							index++;
						}
						
						// The floor's name must contain a '-'. The text after it, with the '-'
						// restored in front, is passed to FloorData as its id.
						string id= "-" + note.Attributes["name"].Value.Split('-')[1];
						Floors.Add(new FloorData(ss, Canvas3D, FloorMaterial,id));
						break;
				}

			}
		}
		/// <summary>
		/// Works like RestorePlan(Id), but loads the fixed Plan.xml under persistentDataPath and
		/// creates floors without a saved id.
		/// </summary>
		public void RestorePlan()
		{
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			xml.Load(GlobalClass.persistentDataPath + "/DHPlan/Plan.xml");
			XmlNodeList note_List = xml.SelectSingleNode("note").ChildNodes;
			foreach (XmlNode note in note_List)
			{
				switch (note.Name)
				{
					case "line":
						Vector3 startPoint = GlobalClass.StringToVector3(note.Attributes["startPoint"].Value);
						Vector3 endPoint = GlobalClass.StringToVector3(note.Attributes["endPoint"].Value);
						LineData lineData = new LineData(startPoint, endPoint, LineMaterial, LineWidth, Canvas3D);
						Lines.Add(lineData);
						PointData startData = DataTools.GetPointDataForPoints(Points, startPoint);
						if (startData == null) Points.Add(new PointData(startPoint, lineData.Id, 1, Canvas3D)); else startData.AddLine(lineData.Id, 1);
						PointData endData = DataTools.GetPointDataForPoints(Points, endPoint);
						if (endData == null) Points.Add(new PointData(endPoint, lineData.Id, -1, Canvas3D)); else endData.AddLine(lineData.Id, -1);
						if (Lines.Count > 1)
						{
							LineIntersection(lineData.StartPoint);
							LineIntersection(lineData.EndPoint);
						}

						XmlNodeList child_List = note.ChildNodes;
						foreach (XmlNode child in child_List)
						{
							string name = child.Attributes["name"].Value;
							string pathName = name.Split('-')[0];

							Vector3 position = GlobalClass.StringToVector3(child.Attributes["position"].Value);
							Vector3 rotate = GlobalClass.StringToVector3(child.Attributes["rotate"].Value);
							Vector3 scale = GlobalClass.StringToVector3(child.Attributes["scale"].Value);
							GameObject go = Instantiate(Resources.Load("DW/" + pathName)) as GameObject;
							go.name = name;
							go.transform.SetParent(lineData.LineGO.transform, false);
							go.transform.localPosition = position;
							go.transform.localRotation = Quaternion.Euler(rotate);
							go.transform.localScale = scale;

							DWTools.AngleDWName(go.transform);

						}
						break;
					case "floor":
						int index = 0;
						bool isChild = true;
						List<Vector3> ss = new List<Vector3>();
						while (isChild)
						{
							if (note.Attributes["vertices" + index] != null)
							{
								ss.Add(GlobalClass.StringToVector3(note.Attributes["vertices" + index].Value));
							}
							else
							{
								isChild = false;
							}
							index++;
						}
						Floors.Add(new FloorData(ss, Canvas3D, FloorMaterial));
						break;

				}



			}
		}


	}

}
