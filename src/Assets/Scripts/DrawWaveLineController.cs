/*
 * Lets the user draw, move and delete a chain of points on house surfaces, with each pair of
 * neighbours joined by a flat line mesh and the chain optionally closed into a loop. Update sends
 * mouse input to Brush, Move or Delete according to ToolState, which the static SetToolState sets
 * through the single Init instance. Points holds the chain in order and Lines the segments, each
 * registered on its start point with direction 1 and on its end point with -1. Lines are matched
 * to points by exact position. After any change at a point, LineIntersection re-mitres the line
 * corners meeting there so that adjacent strips join. Reset and Reduction rebuild the whole chain
 * from a list of positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DrawWaveLineController : MonoBehaviour
{

    /// <summary>
    /// Set by Awake to the first instance; the static SetToolState reaches the controller through
    /// it.
    /// </summary>
    public static DrawWaveLineController Init;

    public Camera MainCamera;
    public Material LineMaterial;
    public Transform Canvas3D;

    /// <summary>
    /// Reused by every raycast in the tool methods; each use overwrites the previous result.
    /// </summary>
    private Ray ray;
    private RaycastHit hit;

    /// <summary>
    /// The point the current gesture works from: the last chain point while drawing, or the dragged
    /// point while moving. It is null between gestures.
    /// </summary>
    private PointData SelectPoint = null;
    /// <summary>
    /// Preview line stretched from SelectPoint to the cursor during a brush drag; on mouse up it is
    /// either committed or destroyed, then cleared.
    /// </summary>
    private LineData TempLieData = null;

    /// <summary>
    /// Once true, Brush ignores input; DeletePoint clears it when an end of the chain is removed.
    /// </summary>
    public bool IsClosed;

    /// <summary>
    /// During a move drag this always equals the dragged point's last Position, so each frame's
    /// offset is the hit minus that position.
    /// </summary>
    private Vector3 OldHitPoint;

    public float EditLineWidth = 0.02f;

    /// <summary>
    /// Kept in chain order: DeletePoint assumes the neighbours of entry i are entries i-1 and i+1,
    /// wrapping at the ends.
    /// </summary>
    public List<PointData> Points = new List<PointData>();
    public List<LineData> Lines = new List<LineData>();

    public ToolsState ToolState = ToolsState.None;

    /// <summary>
    /// The first point's marker colour, given as 0–255 channels divided by 255 to fit Unity's 0–1
    /// range.
    /// </summary>
    private Color FristPointNormalColor=new Color(255f/255, 215f/255,68f/255,1);


    private void Awake()
    {
        // Only the first instance to wake becomes Init; later ones leave it unchanged.
        if (Init == null)
        {
            Init = this;
        }
    }
    /// <summary>
    /// Replaces both lists with empty ones without destroying any existing point or line objects.
    /// </summary>
    public void Reset()
    {
        Points = new List<PointData>();
        this.Lines = new List<LineData>();
    }
    /// <summary>
    /// Returns a new list of the points' positions in chain order, so callers can change it without
    /// touching Points.
    /// </summary>
    public List<Vector3> GetPointsPositions()
    {
        List<Vector3> Points = new List<Vector3>();
        for (int i = 0; i < this.Points.Count; i++)
        {
            Points.Add(this.Points[i].Position);
        }
        return Points;
    }
    public void Reset(List<Vector3> _points,Vector3 _up,bool _isClose)
    {
        IsClosed = _isClose;
        Points = new List<PointData>();
        this.Lines = new List<LineData>();
        for (int i = 0; i < _points.Count; i++)
        {
            Points.Add(new PointData(_points[i],Canvas3D.transform, _up));
            if (i >= 1)
            {
                LineData lineData = new LineData(_points[i - 1], _points[i], LineMaterial, EditLineWidth, Canvas3D.transform, _up);
                Lines.Add(lineData);
                Points[i - 1].AddLine(lineData.Id, 1);
                Points[i].AddLine(lineData.Id, -1);
                LineIntersection(_points[i - 1]);
                LineIntersection(_points[i]);
                // The closing segment is added only after the last regular segment, so point 0
                // already has its first line to be mitred against.
                if ((i == _points.Count - 1)&&_isClose)
                {
                    lineData = new LineData(_points[i], _points[0], LineMaterial, EditLineWidth, Canvas3D.transform, _up);
                    Lines.Add(lineData);
                    Points[i].AddLine(lineData.Id, 1);
                    Points[0].AddLine(lineData.Id, -1);
                    LineIntersection(_points[i]);
                    LineIntersection(_points[0]);
                }
            }
        }
    }
    /// <summary>
    /// Does nothing until an instance has set Init. In panoramic mode camera orbiting is turned off
    /// first, so only Rotate leaves it on; outside panoramic mode, states other than Rotate leave
    /// IsMove as it was.
    /// </summary>
    public static void SetToolState(ToolsState state)
    {
        if (Init != null)
        {
            Init.ToolState = state;

            if (ModeStaticClass.ModeClass.IsPanoramic)
            {
                Init.MainCamera.GetComponent<CameraOrbit>().IsMove = false;
            }

            switch (state)
            {
                case ToolsState.Brush:

                    break;
                case ToolsState.Delete:
                    break;
                case ToolsState.Move:
                    break;
                case ToolsState.Rotate:
                    Init.MainCamera.GetComponent<CameraOrbit>().IsMove = true;
                    break;
                default:
                    break;
            }

        }
    }
    /// <summary>
    /// Passes the flag to every line's UpdateSelect.
    /// </summary>
    private void UpdateLineSelect(bool enable)
    {
        for (int i = 0; i < Lines.Count; i++)
        {
            Lines[i].UpdateSelect(enable);
        }
    }
    /// <summary>
    /// Runs at most one tool per frame. While the pointer is over UI no tool sees the input, and
    /// None or Rotate do nothing here.
    /// </summary>
    private void Update()
    {
        if (IPointerOverUI.Instance.IsPointerOverUIObject())
        {
            return;
        }
        if (this.ToolState == ToolsState.Brush)
        {
            Brush();
        }
        else if (this.ToolState == ToolsState.Delete)
        {
            Delete();
        }
        else if (this.ToolState == ToolsState.Move)
        {
            Move();
        }
    }
    /// <summary>
    /// Draws the chain one segment at a time. A click on a floor or wall adds a point and, if the
    /// normal matches the last point's Up, a segment to it. A press-drag previews a line from the
    /// last point; on release it is committed to the hit surface or to the first or last point,
    /// possibly closing the loop.
    /// </summary>
    private void Brush()
    {
        if (IsClosed)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            ray = this.MainCamera.ScreenPointToRay(Input.mousePosition);
            // The mask 1 << layer limits the 100-unit ray to the Point layer. A click on any point
            // only resumes from the last point, whichever point was hit.
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Point")))
            {
                if (this.Points.Count > 0)
                {
                    SelectPoint = Points[Points.Count - 1];
                }
            }
            else if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
            {
                // Only colliders tagged floor or wall accept new points.
                if (hit.collider.tag == "floor"||hit.collider.tag == "wall")
                {
                    PointData pointData = new PointData(hit.point, Canvas3D, hit.normal);
                    if (this.Points.Count > 0)
                    {
                        SelectPoint = Points[Points.Count - 1];
                        // Vector3 == compares approximately, so the new point must lie on a
                        // surface facing the same way as the last point; otherwise it is discarded
                        // with a notice.
                        if (hit.normal == SelectPoint.Up)
                        {
                            TempLieData = new LineData(SelectPoint.Position, pointData.Position, LineMaterial, EditLineWidth, Canvas3D.transform, pointData.Up); ;
                            Lines.Add(TempLieData);
                            SelectPoint.AddLine(TempLieData.Id, 1);

                            pointData.AddLine(TempLieData.Id, -1);
                            Points.Add(pointData);

                            LineIntersection(TempLieData.StartPoint);

                            // The new point becomes the selection, so a drag started by this click
                            // previews the next segment from it.
                            SelectPoint = Points[Points.Count - 1];
                            TempLieData = null;
                        }
                        else
                        {
                            UguiNoticeBox.Show("起点和终点不在同一平面");
                            Destroy(pointData.PointGO);
                        }

                    }
                    else
                    {
                        // The first point gets its own colour and no line.
                        pointData.PointGO.GetComponent<SelectableGO>().SetNormalColor(FristPointNormalColor);
                        this.Points.Add(pointData);
                        SelectPoint = Points[Points.Count - 1];
                    }
                }
            }
        }
        else if (Input.GetMouseButton(0)&&SelectPoint!=null)
        {
            ray = this.MainCamera.ScreenPointToRay(Input.mousePosition);
            // No preview is drawn while the cursor is still over the selected point.
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Point")) && SelectPoint.PointGO == hit.collider.gameObject)
            {
                return;
            }
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
            {
                Vector3 SelectPos= hit.point;
                // The preview line is created on the first drag frame that hits the house and only
                // reshaped after that.
                if (TempLieData == null)
                {
                    Debug.Log("line");
                    TempLieData = new LineData(SelectPoint.Position, SelectPos, LineMaterial, EditLineWidth, Canvas3D, hit.normal);
                    Lines.Add(TempLieData);
                }
                else
                {
                    TempLieData.CalculateVertices(SelectPoint.Position, SelectPos, EditLineWidth);
                }
            }
          
        }
        else if (Input.GetMouseButtonUp(0)&&SelectPoint!=null)
        {
            ray = this.MainCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Point")))
            {
                // Only the first and last points can end a drag; they are compared by GameObject
                // name.
                if (hit.collider.gameObject.name == Points[0].PointGO.name || hit.collider.gameObject.name == Points[Points.Count - 1].PointGO.name)
                {
                    if (TempLieData != null)
                    {
                        PointData hitPoint = DataTools.GetPointDataForPoints(Points, hit.collider.gameObject);
                        // A segment from a point to itself, or across surfaces with different Up,
                        // is rejected.
                        if (hitPoint.PointGO != SelectPoint.PointGO && hitPoint.Up == SelectPoint.Up)
                        {
                            TempLieData.CalculateVertices(SelectPoint.Position, hit.collider.transform.position, EditLineWidth);
                            SelectPoint.AddLine(TempLieData.Id, 1);
                            DataTools.GetPointDataForPoints(Points, hit.collider.gameObject).AddLine(TempLieData.Id, -1);
                            LineIntersection(TempLieData.StartPoint);
                            LineIntersection(TempLieData.EndPoint);
                            // Snapping onto point 0 closes the loop only when more than two points
                            // exist.
                            if ((hit.collider.gameObject.name == Points[0].PointGO.name)&&Points.Count>2)
                            {
                                IsClosed = true;
                                Debug.Log("Closed:" + TempLieData.Id + "_" + SelectPoint.PointGO.name +"_"+ hit.collider.gameObject.name);
                            }
                        }
                        else
                        {
                            // When the normals differ, both the hit point and the preview line are
                            // removed; when the hit point is the selected one, only the preview
                            // goes.
                            if (hitPoint.Up != SelectPoint.Up)
                            {
                                UguiNoticeBox.Show("起点和终点不在同一平面");
                                Destroy(hitPoint.PointGO);
                                Points.Remove(hitPoint);
                            }
                            Destroy(TempLieData.LineGO);
                            Lines.Remove(TempLieData);
                        }

                    }
                    // Clearing both ends the gesture; a new one needs another press.
                    TempLieData = null;
                    SelectPoint = null;
                }
                else
                {
                    // On release over a middle point, the preview is discarded.
                    if (TempLieData != null)
                    {
                        Destroy(TempLieData.LineGO);
                        Lines.Remove(TempLieData);
                        TempLieData = null;
                    }
                }
            }
            else if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
            {
                Vector3 SelectPos = hit.point;
                // Releasing on a surface with the same Up commits the preview and adds an end
                // point there, created already registered to the line as its end (-1).
                if (hit.normal == SelectPoint.Up)
                {
                    if (TempLieData != null)
                    {
                        SelectPoint.AddLine(TempLieData.Id, 1);
                        PointData pointData = null ;
                        pointData= new PointData(SelectPos, TempLieData.Id, -1, Canvas3D,hit.normal);
                        Points.Add(pointData);
                        TempLieData.CalculateVertices(SelectPoint.Position, SelectPos, EditLineWidth);
                        LineIntersection(TempLieData.StartPoint);
                    }
                }
                else
                {
                    // On a surface facing another way, the preview is destroyed and no point is
                    // added.
                    UguiNoticeBox.Show("起点和终点不在同一平面");
                    if (TempLieData != null)
                    {
                        Destroy(TempLieData.LineGO);
                        Lines.Remove(TempLieData);
                    }
                }

                TempLieData = null;
                SelectPoint = null;
            }
           
        }
    }

    /// <summary>
    /// Drags an existing point across the house. On a matching surface it follows the cursor;
    /// otherwise it keeps its height along Up. Every line attached to it is reshaped and re-mitred
    /// at both ends, and a magnifying glass follows the point while the button is held.
    /// </summary>
    private void Move()
    {
        if (Input.GetMouseButtonDown(0))
        {
            ray = this.MainCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Point")))
            {
                SelectPoint = DataTools.GetPointDataForPoints(Points, hit.collider.gameObject);
                // BodaxianController.Init must exist here; its magnifying glass is pointed at the
                // grabbed point.
                BodaxianController.Init.MagnifyingGlass.GetComponent<MagnifyingGlass>().SelectTransform = SelectPoint.PointGO.transform;
                OldHitPoint = SelectPoint.Position;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            if (SelectPoint == null)
            {
                return;
            }
            if (!BodaxianController.Init.MagnifyingGlass.activeSelf)
            {
                BodaxianController.Init.MagnifyingGlass.SetActive(true);
            }
            ray = this.MainCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
            {
                if (hit.normal == SelectPoint.Up)
                {
                    // Because OldHitPoint equals the point's last position, this moves the point
                    // onto the hit. For example, a point at (1,0,2) with a hit at (1.5,0,2) moves
                    // by (0.5,0,0).
                    SelectPoint.PointGO.transform.position = SelectPoint.PointGO.transform.position + (hit.point - OldHitPoint);
                    SelectPoint.Position = SelectPoint.PointGO.transform.position;
                    OldHitPoint = SelectPoint.Position;
                }
                else
                {
                    // The hit is projected onto the plane through the origin perpendicular to the
                    // unit Up, and the point's own offset along Up is added back. With Up (0,1,0),
                    // Position (2,3,4) and hit (5,1,7), hitPoint is (5,0,7), pointPos (2,0,4), Dis
                    // 3, and the result (5,3,7).
                    Vector3 hitPoint = hit.point - Vector3.Dot(hit.point,SelectPoint.Up)*SelectPoint.Up;
                    Vector3 pointPos = SelectPoint.Position-Vector3.Dot(SelectPoint.Position, SelectPoint.Up) * SelectPoint.Up;
                    // If Position lies in that plane, Dis is 0 and the normalized zero vector adds
                    // nothing.
                    float Dis =( SelectPoint.Position- pointPos).magnitude;
                    hitPoint = hitPoint + (SelectPoint.Position- pointPos).normalized*Dis;
                    SelectPoint.PointGO.transform.position = hitPoint;
                    SelectPoint.Position = SelectPoint.PointGO.transform.position;
                    OldHitPoint = SelectPoint.Position;
                }
             

                // Direction 1 marks the point as the line's start and -1 as its end. Both ends are
                // re-mitred because the line's angle changed at each.
                for (int i = 0; i < SelectPoint.Lines.Count; i++)
                {
                    LineData l = DataTools.GetLineDataForId(Lines, SelectPoint.Lines[i].Id);
                    if (SelectPoint.Lines[i].Direction == 1)
                    {
                        l.StartPoint = SelectPoint.Position;
                        l.CalculateVertices(l.StartPoint, l.EndPoint, EditLineWidth);
                        LineIntersection(l.StartPoint);
                        LineIntersection(l.EndPoint);
                    }
                    else
                    {
                        l.EndPoint = SelectPoint.Position;
                        l.CalculateVertices(l.StartPoint, l.EndPoint, EditLineWidth);
                        LineIntersection(l.StartPoint);
                        LineIntersection(l.EndPoint);

                    }
                }

            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Releasing hides the magnifying glass and ends the drag.
            if (SelectPoint == null)
            {
                return;
            }
            if (BodaxianController.Init.MagnifyingGlass.activeSelf)
            {
                BodaxianController.Init.MagnifyingGlass.SetActive(false);
            }
            SelectPoint = null;
        }
    }
    /// <summary>
    /// Mitres all lines meeting at a position. It finds the point there, doing nothing if there is
    /// none, then collects lines whose start or end equals it, flagging IsReverse on those that end
    /// there, and sorts them around the point with DataTools.SortingLine. Each line is paired with
    /// the next, the last with the first, and their facing side edges are intersected; the crossing
    /// becomes the shared corner, or both corners are reset. Fewer than two lines leaves vertices
    /// untouched.
    /// </summary>
    private void LineIntersection(Vector3 point)
    {
        List<LineData> LineList = new List<LineData>();
        PointData pointData = DataTools.GetPointDataForPoints(Points, point);
        if (pointData==null)
        {
            return;
        }
        Transform pointTF = pointData.PointGO.transform;
        for (int i = 0; i < Lines.Count; i++)
        {
            // An exact position match decides which lines touch the point, which is why every move
            // updates StartPoint or EndPoint to the point's Position.
            if (Lines[i].StartPoint == point)
            {
                Lines[i].IsReverse = false;
                LineList.Add(Lines[i]);
            }
            else if (Lines[i].EndPoint == point)
            {
                Lines[i].IsReverse = true;
                LineList.Add(Lines[i]);
            }
        }
        LineList = DataTools.SortingLine(LineList, pointTF);
        if (LineList.Count >= 2)
        {
            // With two lines, both pairings (0,1) and (1,0) run, so each side of the joint is
            // mitred once.
            for (int i = 0; i < LineList.Count; i++)
            {
                LineData lineData = LineList[i];
                LineData nextLineData;
                if (i == LineList.Count - 1)
                {
                    nextLineData = LineList[0];
                }
                else
                {
                    nextLineData = LineList[i + 1];
                }
                // A line starting here uses its side through p0 and p3 and moves p0; one ending
                // here uses its side through p2 and p1 and moves p2. The next line contributes its
                // other side: p1–p2, moving p1, or p3–p0, moving p3.
                if (!lineData.IsReverse)
                {
                    // Corners go from line space to world space to the point's local space before
                    // intersecting, and the result goes back the same way.
                    Vector3 L2T1 = pointTF.InverseTransformPoint(lineData.GetPointWorldSpace(lineData.p0));
                    Vector3 L2T4 = pointTF.InverseTransformPoint(lineData.GetPointWorldSpace(lineData.p3));
                    if (!nextLineData.IsReverse)
                    {
                        Vector3 L3T2 = pointTF.InverseTransformPoint(nextLineData.GetPointWorldSpace(nextLineData.p1));
                        Vector3 L3T3 = pointTF.InverseTransformPoint(nextLineData.GetPointWorldSpace(nextLineData.p2));
                        if (LineData.IntersectionPoint(L2T1, L2T4, L3T2, L3T3, out Vector3 Intersection))
                        {
                            lineData.p0 = lineData.GetPointLocalSpace(pointTF.TransformPoint(Intersection));
                            nextLineData.p1 =nextLineData.GetPointLocalSpace( pointTF.TransformPoint(Intersection));
                        }
                        else
                        {
                            // When IntersectionPoint reports no crossing, both corners go back
                            // through ResetPosition.
                            lineData.ResetPosition("P0");
                            nextLineData.ResetPosition("P1");
                        }
                    }
                    else
                    {
                        Vector3 L3T4 = pointTF.InverseTransformPoint(nextLineData.GetPointWorldSpace(nextLineData.p3));
                        Vector3 L3T1 = pointTF.InverseTransformPoint(nextLineData.GetPointWorldSpace(nextLineData.p0));
                        if (LineData.IntersectionPoint(L2T1, L2T4, L3T4, L3T1, out Vector3 Intersection))
                        {
                            lineData.p0 = lineData.GetPointLocalSpace(pointTF.TransformPoint(Intersection));
                            nextLineData.p3 = nextLineData.GetPointLocalSpace(pointTF.TransformPoint(Intersection));
                        }
                        else
                        {
                            lineData.ResetPosition("P0");
                            nextLineData.ResetPosition("P3");
                        }
                    }

                }
                else
                {
                    Vector3 L2T3 = pointTF.InverseTransformPoint(lineData.GetPointWorldSpace(lineData.p2));
                    Vector3 L2T2 = pointTF.InverseTransformPoint(lineData.GetPointWorldSpace(lineData.p1));
                    if (!nextLineData.IsReverse)
                    {
                        Vector3 L3T2 = pointTF.InverseTransformPoint(nextLineData.GetPointWorldSpace(nextLineData.p1));
                        Vector3 L3T3 = pointTF.InverseTransformPoint(nextLineData.GetPointWorldSpace(nextLineData.p2));
                        if (LineData.IntersectionPoint(L2T3, L2T2, L3T2, L3T3, out Vector3 Intersection))
                        {
                            lineData.p2 = lineData.GetPointLocalSpace(pointTF.TransformPoint(Intersection));
                            nextLineData.p1 = nextLineData.GetPointLocalSpace(pointTF.TransformPoint(Intersection));
                        }
                        else
                        {
                            lineData.ResetPosition("P2");
                            nextLineData.ResetPosition("P1");
                        }
                    }
                    else
                    {
                        Vector3 L3T4 = pointTF.InverseTransformPoint(nextLineData.GetPointWorldSpace(nextLineData.p3));
                        Vector3 L3T1 = pointTF.InverseTransformPoint(nextLineData.GetPointWorldSpace(nextLineData.p0));
                        if (LineData.IntersectionPoint(L2T3, L2T2, L3T4, L3T1, out Vector3 Intersection))
                        {
                            lineData.p2 = lineData.GetPointLocalSpace(pointTF.TransformPoint(Intersection));
                            nextLineData.p3 = nextLineData.GetPointLocalSpace(pointTF.TransformPoint(Intersection));
                        }
                        else
                        {
                            lineData.ResetPosition("P2");
                            nextLineData.ResetPosition("P3");
                        }
                    }
                }
                // Both lines push their corner changes after every pair, so a line's earlier edit
                // stays when it is later paired as nextLineData.
                lineData.ChangeVertices();
                nextLineData.ChangeVertices();
            }
        }

    }
    /// <summary>
    /// One click on a point deletes it; lines are not deleted from here.
    /// </summary>
    private void Delete()
    {
        if (Input.GetMouseButtonDown(0))
        {
            ray = this.MainCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Point")))
            {
                DeletePoint(hit.collider.gameObject);
            }
        }
    }
    /// <summary>
    /// Removes a point and its lines, relying on chain order: a line starting at the point is also
    /// registered on the next entry, and one ending there on the previous, with wrap-around between
    /// first and last. A middle point is bridged by a new line from its previous to its next
    /// neighbour; removing either end opens the chain instead.
    /// </summary>
    private void DeletePoint(GameObject PointGO)
    {
        PointData findPoint = null;
        int FindIndex = 0;
        for (int i = 0; i < Points.Count; i++)
        {
            if (Points[i].PointGO == PointGO)
            {
                FindIndex = i;
                findPoint = Points[i];
                break;
            }
        }
        Vector3 pos = findPoint.Position;
        // Iterating backwards keeps RemoveAt from skipping entries. object.Equals uses
        // Vector3.Equals, so only exact positions match.
        for (int i = Lines.Count - 1; i >= 0; i--)
        {
            if (object.Equals(Lines[i].StartPoint, findPoint.Position))
            {
                Vector3 pointPos;
                if (FindIndex == Points.Count - 1)
                {
                    Points[0].RemoveLine(Lines[i].Id);
                }
                else
                {
                    Points[FindIndex + 1].RemoveLine(Lines[i].Id);
                }
                pointPos = Lines[i].EndPoint;
                Destroy(Lines[i].LineGO);
                Lines.RemoveAt(i);
                // The surviving end is re-mitred once its old line is gone.
                LineIntersection(pointPos);
            }
            else if (object.Equals(Lines[i].EndPoint, findPoint.Position))
            {
                Vector3 pointPos;
                if (FindIndex == 0)
                {
                    Points[Points.Count - 1].RemoveLine(Lines[i].Id);
                }
                else
                {
                    Points[FindIndex - 1].RemoveLine(Lines[i].Id);
                }
                pointPos = Lines[i].StartPoint;

                Destroy(Lines[i].LineGO);
                Lines.RemoveAt(i);
                LineIntersection(pointPos);
            }
        }
        // Removing an end of a closed loop leaves it open: deleting point 0 of A,B,C,D leaves
        // B,C,D without the D–A line.
        if (FindIndex == 0 || FindIndex == Points.Count - 1)
        {
            IsClosed = false;
        }
        else
        {

            // Deleting B from A,B,C,D removes A→B and B→C, then adds A→C, registered as start on A
            // and end on C.
            LineData lineData = new LineData(Points[FindIndex - 1].Position,
                Points[FindIndex + 1].Position, LineMaterial, EditLineWidth, this.Canvas3D.transform, Points[FindIndex].Up);
            Lines.Insert(FindIndex -1, lineData);
            Points[FindIndex -1].AddLine(lineData.Id, 1);
            Points[FindIndex + 1].AddLine(lineData.Id, -1);
            LineIntersection(Points[FindIndex -1].Position);
            LineIntersection(Points[FindIndex + 1].Position);
        }

        Points.Remove(findPoint);
        Destroy(PointGO);
        // A point left with a single line is a free end, so that line's corners there are reset
        // rather than mitred.
        for (int i = 0; i < Points.Count; i++)
        {
            if (Points[i].Lines.Count == 1)
            {
                LineData lineData = DataTools.GetLineDataForId(Lines, Points[i].Lines[0].Id);
                lineData.ResetPointVertices(Points[i].Position);
            }
        }
        // The new first point takes the first-point colour.
        if (FindIndex == 0)
        {
            if (Points.Count > 0)
            {
                Points[0].PointGO.GetComponent<SelectableGO>().SetNormalColor(FristPointNormalColor);
            }
           
        }
    }
    /// <summary>
    /// Removes the line id from every point's list, at most once per point.
    /// </summary>
    private void DeletePointLine(int Id)
    {
        for (int i = 0; i < Points.Count; i++)
        {
            DeletePointLine(Points[i], Id);
        }
    }
    /// <summary>
    /// Searches from the end and removes only the first matching entry.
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
    /// Removes a line by its GameObject and updates the points at its ends, found by exact
    /// position. A point left with one line has that line's corners reset, one with more is
    /// re-mitred, and one with none is left alone.
    /// </summary>
    private void DeleteLine(GameObject LineGO)
    {
        LineData findLIne = DataTools.GetLineDataForGO(Lines, LineGO);
        Vector3 startPos = findLIne.StartPoint;
        Vector3 endPos = findLIne.EndPoint;

        Destroy(findLIne.LineGO);
        Lines.Remove(findLIne);

        int PointCount = 0;
        for (int i = 0; i < Points.Count; i++)
        {
            // The check runs at the top of the next iteration, so the scan stops once both end
            // points have been handled.
            if (PointCount == 2)
            {
                break;
            }
            if (object.Equals(Points[i].Position, startPos) || object.Equals(Points[i].Position, endPos))
            {
                DeletePointLine(Points[i], findLIne.Id);
                PointCount++;
                if (Points[i].Lines.Count == 1)
                {
                    LineData lineData = DataTools.GetLineDataForId(Lines, Points[i].Lines[0].Id);
                    lineData.ResetPointVertices(Points[i].Position);
                }
                else if (Points[i].Lines.Count > 1)
                {
                    Debug.Log(Points[i].Lines.Count);
                    LineIntersection(Points[i].Position);
                }
            }
        }

    }

    /// <summary>
    /// Rebuilds the chain like Reset, but all points share one up vector and each open segment
    /// re-mitres only its start point, leaving the other end to the next iteration. When isClose is
    /// true, the last point gets a closing line to point 0 and both ends are re-mitred.
    /// </summary>
    public void Reduction(List<Vector3> pointPositions, bool isClose,Vector3 up)
    {
        Points = new List<PointData>();
        Lines = new List<LineData>();
        for (int i = 0; i < pointPositions.Count; i++)
        {
            Points.Add(new PointData(pointPositions[i],this.Canvas3D, up));
        }
        for (int i = 0; i < Points.Count; i++)
        {
            if (i == Points.Count - 1)
            {
                if (isClose)
                {
                    Lines.Add(new LineData(Points[i].Position, Points[0].Position, LineMaterial, EditLineWidth, this.Canvas3D, up));
                    Points[i].AddLine(Lines[Lines.Count - 1].Id, 1);
                    Points[0].AddLine(Lines[Lines.Count - 1].Id, -1);
                    LineIntersection(Points[i].Position);
                    LineIntersection(Points[0].Position);
                }
            }
            else
            {
                Lines.Add(new LineData(Points[i].Position, Points[i + 1].Position, LineMaterial, EditLineWidth, this.Canvas3D, up));
                Points[i].AddLine(Lines[Lines.Count - 1].Id, 1);
                Points[i + 1].AddLine(Lines[Lines.Count - 1].Id, -1);
                LineIntersection(Points[i].Position);
            }
        }
    }
}
