/*
 * Builds and maintains one wall segment as a flat mesh between a start and an end point. The
 * segment carries four corner markers, two edge-midpoint markers, tick-and-bar dimension marks and
 * two length labels. The constructor calls CreatLine, which creates the GameObject tree and then
 * runs CalculateVertices. That places and rotates the root at the segment midpoint and fills a
 * local corner cache. UpdateLine turns the cache into the mesh, the collider and the marker
 * positions, and through DrwaScale into the dimension graphics. Static and instance helpers cover
 * line intersection, crossing tests, point-to-segment distance, the perpendicular foot and an XML
 * fragment.
 */
using UnityEngine;

namespace DrawHome
{ 
    public class LineData
    {
        public Vector3 StartPoint;  //线的起始点
        public Vector3 EndPoint;  //线的结尾点

        /// <summary>
        /// Root object of the wall: every marker and label is parented under it, GetXMLString reads
        /// its direct children, and CalculateVertices turns its local +X axis to point from
        /// StartPoint to EndPoint.
        /// </summary>
        public GameObject LineGO;
        /// <summary>
        /// Set from the root object's instance ID in CreatLine, and also used in that object's
        /// name.
        /// </summary>
        public int Id;
        public Vector3 Direction;  //线的方向
        Transform Parent;

        //墙方向是否改变
        public bool IsReverse;
        //标记端点
        public GameObject P0;
        public GameObject P1;
        public GameObject P2;
        public GameObject P3;

        //标记控制点
        public GameObject C0;
        public GameObject C1;

        //存储端点
        Vector3 p0, p1, p2, p3;
        /// <summary>
        /// Local-space cache of the four corners (p0..p3) and the two end-edge midpoints (c0, c1);
        /// UpdateLine copies it to the marker children and the mesh.
        /// </summary>
        Vector3 c0, c1;

        Vector3[] m_vertices;
        /// <summary>
        /// The triangle list fans out from index 0 (c0) over the vertex order c0, p1, p2, c1, p3,
        /// p0, so the four triangles c0-p1-p2, c0-p2-c1, c0-c1-p3 and c0-p3-p0 cover the whole
        /// rectangle.
        /// </summary>
        int[] m_triangles = new int[] {  0,1,2,    0,2,3,   0,3,4,  0,4,5 };
        /// <summary>
        /// Wall thickness along local Z, set only in the constructor; it drives the corner
        /// properties, the ResetPosition and ResetPointVertices offsets and the UV v range, while
        /// CalculateVertices uses its own width argument for the corners.
        /// </summary>
        float Width;
        public float Length;  //线的长度
        /// <summary>
        /// x is the stroke thickness and y the tick length of the dimension marks, both before
        /// division by the marker's scale.
        /// </summary>
        private Vector2 verticalLineSize = new Vector2(0.01f, 0.12f);
        /// <summary>
        /// Height offset of the mesh and markers above the root, added to every corner and
        /// midpoint.
        /// </summary>
        float Y = 0.015f;
        /// <summary>
        /// Parent and Width must be stored before CreatLine runs, since it parents the root to
        /// Parent and UpdateLine reads Width for the UVs.
        /// </summary>
        public LineData(Vector3 _start, Vector3 _end,Material _material,float _width,Transform parent)
        {
            StartPoint = _start;
            EndPoint = _end;
            Width = _width;
            Parent = parent;
            CreatLine(_start,_end,_material,_width);
        }

        /// <summary>
        /// 世界坐标的p0
        /// </summary>
        public Vector3 P0WorldPosition
        {
            get
            {
                // Canonical start-side corner on the -Z edge, recomputed from Length and Width
                // through the root transform, so it does not follow a marker that has been moved;
                // the other three properties mirror it with the signs of X and Z flipped.
                return LineGO.transform.TransformPoint(-Vector3.right * 0.5f * Length - Vector3.forward * Width / 2 + Vector3.up * Y);
            }
        }
    
        /// <summary>
        /// 世界坐标的p1
        /// </summary>
        public Vector3 P1WorldPosition
        {
            get
            {
                return LineGO.transform.TransformPoint(-Vector3.right * 0.5f * Length + Vector3.forward * Width / 2 + Vector3.up * Y);
            }
        }

        /// <summary>
        /// 世界坐标的p2
        /// </summary>
        public Vector3 P2WorldPosition
        {
            get
            {
                return LineGO.transform.TransformPoint(Vector3.right * 0.5f * Length + Vector3.forward * Width / 2 + Vector3.up * Y);
            }
        }

        /// <summary>
        /// 世界坐标的p3
        /// </summary>
        public Vector3 P3WorldPosition
        {
            get
            {
                return LineGO.transform.TransformPoint(Vector3.right * 0.5f * Length - Vector3.forward * Width / 2 + Vector3.up * Y);
            }
        }

        public void HideLength(Vector3 position1, Vector3 position2)
        {
            // Hides a side's corner markers and its label when the two positions match that side's
            // marker world positions in either order: P0/P3 go with InsideText, and P1/P2 go with
            // OutsideText. The two checks are independent, and Vector3 == compares with a small
            // tolerance. Both labels must already exist, which requires DrwaScale to have run.
            if ((position1 == P0.transform.position && position2 == P3.transform.position) || (position1 == P3.transform.position && position2 == P0.transform.position))
            {
                P0.SetActive(false);
                P3.SetActive(false);
                LineGO.transform.Find("InsideText").gameObject.SetActive(false);
            }
            if ((position1 == P1.transform.position && position2 == P2.transform.position) || (position1 == P2.transform.position && position2 == P1.transform.position))
            {
                P1.SetActive(false);
                P2.SetActive(false);
                LineGO.transform.Find("OutsideText").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 创建墙线
        /// </summary>
        void CreatLine(Vector3 startPoint, Vector3 endPoint,Material material,float width)
        {
            // Builds the tree in order: root, render and collider components, the selection
            // component, the markers, then the geometry.
            LineGO = new GameObject();
            LineGO.layer = LayerMask.NameToLayer("Line");
            LineGO.transform.SetParent(Parent);
            Id = LineGO.GetInstanceID();
            LineGO.name = "Line" + Id;

            //添加组件
            LineGO.AddComponent<MeshRenderer>().material = material;
            LineGO.AddComponent<MeshFilter>();
            // Left without a mesh here; UpdateLine assigns each rebuilt mesh to it.
            LineGO.AddComponent<MeshCollider>();

            //添加选择
            LineGO.AddComponent<SelectableGO>().Reset(LineGO.GetComponent<MeshRenderer>());
            LineGO.GetComponent<SelectableGO>().HighLightColor = new Color(0, 0.30588236f, 0.6313726f, 1);
            LineGO.GetComponent<SelectableGO>().NormalColor = material.color;
            // UpdateSelect reads the SelectableGO added just above, so it cannot run before that
            // line.
            UpdateSelect(false);

            //标记端点
            P0 = new GameObject { name = "P0" };
            // All six markers have to exist before CalculateVertices, because UpdateLine sets
            // their local positions and DrwaScale measures their world positions.
            P0.transform.SetParent(LineGO.transform);
            P1 = new GameObject { name = "P1" };
            P1.transform.SetParent(LineGO.transform);
            P2 = new GameObject { name = "P2" };
            P2.transform.SetParent(LineGO.transform);
            P3 = new GameObject { name = "P3" };
            P3.transform.SetParent(LineGO.transform);

            //标记控制点
            C0 = new GameObject { name = "C0" };
            C0.transform.SetParent(LineGO.transform);
            C1 = new GameObject { name = "C1" };
            C1.transform.SetParent(LineGO.transform);

            //计算端点和边长
            CalculateVertices(startPoint, endPoint, width);
            
            //更新线条
            UpdateLine();
        }

        /// <summary>
        /// 修改顶点
        /// </summary>
        public void ChangeVertices()
        {
            // Pulls the four corners back from the markers' current local positions, so code that
            // moves a marker can call this to reshape the mesh; c0 and c1 keep their last values.
            // Nothing happens when LineGO is null, and Unity also reports a destroyed object as
            // null.
            if(LineGO!=null)
            {
                p0 = P0.transform.localPosition;
                p1 = P1.transform.localPosition;
                p2 = P2.transform.localPosition;
                p3 = P3.transform.localPosition;
                
                UpdateLine();
            }
        }

        /// <summary>
        /// 修改某顶点位置
        /// </summary>
        public void ResetPosition(string pointName)
        {
            // Moves one named marker back to its canonical corner, computed from Length and Width,
            // without touching the corner cache or the mesh; any name other than P0 to P3 does
            // nothing.
            switch (pointName)
            {
                case "P0":P0.transform.localPosition = -Vector3.right * 0.5f * Length - Vector3.forward * Width / 2 + Vector3.up * Y; break;
                case "P1": P1.transform.localPosition = -Vector3.right * 0.5f * Length + Vector3.forward * Width / 2 + Vector3.up * Y; break;
                case "P2": P2.transform.localPosition = Vector3.right * 0.5f * Length + Vector3.forward * Width / 2 + Vector3.up * Y; break;
                case "P3": P3.transform.localPosition = Vector3.right * 0.5f * Length - Vector3.forward * Width / 2 + Vector3.up * Y; break;
            }
        }
        /// <summary>
        /// 通过点修改顶点坐标
        /// </summary>
        public void ResetPointVertices(Vector3 position)
        {
            // Restores the cached corners and midpoint at whichever end matches the position
            // exactly (Equals compares components exactly, unlike ==): p0, p1 and c0 for
            // StartPoint, or p2, p3 and c1 for EndPoint, then rebuilds. A position matching
            // neither end changes nothing.
            if (position.Equals(StartPoint))
            {
                p0 = -Vector3.right * 0.5f * Length - Vector3.forward * Width / 2 + Vector3.up * Y;
                p1 = -Vector3.right * 0.5f * Length + Vector3.forward * Width / 2 + Vector3.up * Y;

                c0 = -Vector3.right * 0.5f * Length  + Vector3.up * Y;

                UpdateLine();
            }
            else if (position.Equals(EndPoint))
            {
                p2 = Vector3.right * 0.5f * Length + Vector3.forward * Width / 2 + Vector3.up * Y;
                p3 = Vector3.right * 0.5f * Length - Vector3.forward * Width / 2 + Vector3.up * Y;

                c1 = Vector3.right * 0.5f * Length  + Vector3.up * Y;

                UpdateLine();
            }

        }

        /// <summary>
        /// 计算端点和边长
        /// </summary>
        public void CalculateVertices(Vector3 startPoint, Vector3 endPoint, float width)
        {
            // Recomputes the whole wall from two endpoints. Only EndPoint is reassigned, not
            // StartPoint, and the width argument feeds the corners while the Width field stays as
            // it was.
            if (LineGO!=null)
            {
                EndPoint = endPoint;

                Direction = (endPoint - startPoint).normalized;
                Length = Vector3.Distance(endPoint, startPoint);
                Vector3 centerPoint = startPoint + Direction * 0.5f * Length;   //墙体中心点
                // The root sits at the segment midpoint, so local X runs from -Length/2 to
                // +Length/2.
                LineGO.transform.position = centerPoint;
                // Direction is expressed in the root's current local frame and the rotation is
                // composed onto the existing one, so +X is turned onto Direction even on repeat
                // calls where the root is already rotated.
                Vector3 localDirection = LineGO.transform.InverseTransformDirection(Direction);
                LineGO.transform.rotation *= Quaternion.FromToRotation(Vector3.right, localDirection);

                // Example: start (0,0,0), end (4,0,0) and width 0.2 give Length 4 and p0 (-2,
                // 0.015, -0.1), p1 (-2, 0.015, 0.1), p2 (2, 0.015, 0.1), p3 (2, 0.015, -0.1);
                // p0/p3 form the -Z edge and p1/p2 the +Z edge.
                p0 = -Vector3.right * 0.5f * Length - Vector3.forward * width / 2 + Vector3.up*Y;
                p1 = -Vector3.right * 0.5f *Length + Vector3.forward * width / 2 + Vector3.up*Y;
                p2 = Vector3.right * 0.5f * Length + Vector3.forward * width / 2 + Vector3.up*Y;
                p3 = Vector3.right * 0.5f * Length - Vector3.forward * width / 2 + Vector3.up*Y;

                // Midpoints of the start and end edges; with the example above, c0 is (-2, 0.015,
                // 0) and c1 is (2, 0.015, 0).
                c0 = -Vector3.right * 0.5f * Length + Vector3.up*Y;
                c1 = Vector3.right * 0.5f * Length + Vector3.up*Y;

                UpdateLine();
            }
        }
        /// <summary>
        /// 更新线
        /// </summary>
        public void UpdateLine()
        {
            if (LineGO != null)
            {
                // With a zero-length segment both midpoints are (0, Y, 0), so nothing is rebuilt;
                // on the first call this means no mesh and no labels exist yet.
                if (c0 == c1)
                {
                    return;
                }

                // The order here must match m_triangles and the UV array below.
                m_vertices = new Vector3[]
                {
                    c0, p1, p2,
                    c1, p3, p0
                };
                // Markers are positioned before DrwaScale runs, because it measures their world
                // positions for the labels.
                P0.transform.localPosition = p0;
                P1.transform.localPosition = p1;
                P2.transform.localPosition = p2;
                P3.transform.localPosition = p3;

                C0.transform.localPosition = c0;
                C1.transform.localPosition = c1;

                DrwaScale();

                Mesh mesh = new Mesh();
                // u is x + Length/2, running from 0 at the start edge to Length at the end edge; v
                // is 0 on the -Z edge, Width on the +Z edge and Width/2 at the midpoints. With
                // Length 4 and Width 0.2, p1 maps to (0, 0.2) and p2 to (4, 0.2). The Vector3
                // entries convert implicitly to Vector2, dropping z.
                Vector2[] m_uv = new Vector2[]{
                    new Vector2(m_vertices[0].x+0.5f*Length,Width/2+m_vertices[0].z),
                    new Vector3(m_vertices[1].x+Length*0.5f,Width),
                    new Vector3(m_vertices[2].x+Length*0.5f,Width),
                    new Vector2(m_vertices[3].x+0.5f*Length,Width/2+m_vertices[3].z),
                    new Vector3(m_vertices[4].x+Length*0.5f,0),
                    new Vector3(m_vertices[5].x+Length*0.5f,0),
                };

                mesh.Clear();
                mesh.vertices = m_vertices;
                mesh.uv = m_uv;
                mesh.triangles = m_triangles;
                // A new Mesh is made on every rebuild and given to both the filter and the
                // collider, so raycasts hit the current shape.
                LineGO.GetComponent<MeshFilter>().mesh = mesh;
                LineGO.GetComponent<MeshCollider>().sharedMesh = mesh;
            }
        }

        /// <summary>
        /// 绘制测量画线
        /// </summary>
        void DrwaScale()
        {
            // A is the -Z edge (P0 to P3, label InsideText) and B is the +Z edge (P1 to P2, label
            // OutsideText), both measured in world space so the root's scale is included.
            float lineALength = Vector3.Distance(P3.transform.position, P0.transform.position);
            float lineBLength = Vector3.Distance(P2.transform.position, P1.transform.position);
            // Each label sits at its edge's midpoint, pushed outward by half the tick length
            // (0.06) and raised 0.1.
            Vector3 centerA = (p3 + p0) * 0.5f + Vector3.forward * -verticalLineSize.y / 2 + Vector3.up * 0.1f;
            Vector3 centerB = (p2 + p1) * 0.5f + Vector3.forward * verticalLineSize.y / 2 + Vector3.up * 0.1f;

            // One tick and one bar per corner; the marker passed in tells each helper which way to
            // draw.
            DrawVerticalLine(P0);
            DrawVerticalLine(P3);
            DrawVerticalLine(P1);
            DrawVerticalLine(P2);
        
            DrawHorizontalLine(P0, lineALength);
            DrawHorizontalLine(P3, lineALength);
            DrawHorizontalLine(P1, lineBLength);
            DrawHorizontalLine(P2, lineBLength);
            // Labels are created once from the DHScaleText resource and later found by name, so
            // rebuilds reuse them; HideLength and LengthSH look them up by these same names.
            GameObject goA = LineGO.transform.Find("InsideText")==null? null : LineGO.transform.Find("InsideText").gameObject;
            if(goA == null)
            {
                goA = GameObject.Instantiate(Resources.Load("DHScaleText")) as GameObject; //创建文本
                goA.transform.SetParent(LineGO.transform, false);
                goA.name = "InsideText";
            }
            // When the root's local yaw is between 90 and 270 degrees, for example a wall drawn
            // toward -X (yaw 180), the label gets an extra 180-degree turn about Y.
            if (LineGO.transform.localRotation.eulerAngles.y >= 90
            && LineGO.transform.localRotation.eulerAngles.y <= 270)
            {
                goA.transform.localRotation = Quaternion.Euler(90, 180, 0);
            }
            else
            {
                goA.transform.localRotation = Quaternion.Euler(90, 0, 0);
            }
            // Shows the edge length times 1000 rounded to a whole number, so 3.2 becomes "3200".
            goA.GetComponent<TextMesh>().text = (lineALength * 1000).ToString("0");
            goA.transform.localPosition = centerA;
            GameObject goB = LineGO.transform.Find("OutsideText") == null ? null : LineGO.transform.Find("OutsideText").gameObject;
            if (goB == null)
            {
                goB = GameObject.Instantiate(Resources.Load("DHScaleText")) as GameObject; //创建文本
                goB.transform.SetParent(LineGO.transform, false);
                goB.name = "OutsideText";
            }
        
            if (LineGO.transform.localRotation.eulerAngles.y >= 90
            && LineGO.transform.localRotation.eulerAngles.y <= 270)
            {
                goB.transform.localRotation = Quaternion.Euler(90, 180, 0);
            }
            else
            {
                goB.transform.localRotation = Quaternion.Euler(90, 0, 0);
            }
            goB.GetComponent<TextMesh>().text = (lineBLength * 1000).ToString("0");
            goB.transform.localPosition = centerB;

            //设置墙体尺寸标注文本
            DWTools.AngleDWSName(LineGO.transform);
        }
        /// <summary>
        /// 绘制竖线
        /// </summary>
        void DrawVerticalLine(GameObject P)
        {
            // Dividing by the marker's local scale keeps the drawn tick at 0.01 by 0.12 whatever
            // scale the marker has.
            float lineWeight1 = verticalLineSize.x / P.transform.localScale.x;
            float lineHight1 = verticalLineSize.y / P.transform.localScale.z;
        
            GameObject line = P.transform.Find("verticalLine") == null ? null : P.transform.Find("verticalLine").gameObject;
            if (line == null)
            {
                line = new GameObject();
                line.name = "verticalLine";
                // Set before SetParent with worldPositionStays false, so the value is kept as a
                // local offset 0.1 above the marker.
                line.transform.localPosition = Vector3.up * 0.1f;
                line.transform.SetParent(P.transform, false);
                line.AddComponent<MeshRenderer>().material = DrawController.Init.ScaleLineMaterial;
                line.AddComponent<MeshFilter>();
            }
            Mesh mesh = new Mesh();
            Vector3 v0;
            Vector3 v1;
            Vector3 v2;
            Vector3 v3;
            // Each tick starts at its corner and extends along the wall's length (+X at P0/P1, -X
            // at P3/P2) and outward from the wall (-Z on the P0/P3 edge, +Z on the P1/P2 edge).
            // The final else covers P2 and any other object.
            if (P == P0)
            {
                v0 = Vector2.zero;
                v1 = Vector3.right * lineWeight1;
                v2 = Vector3.right * lineWeight1 - Vector3.forward * lineHight1;
                v3 = -Vector3.forward * lineHight1;
            }
            else if (P == P3)
            {
                v0 = -Vector3.right * lineWeight1;
                v1 = Vector2.zero;
                v2 = -Vector3.forward * lineHight1;
                v3 = -Vector3.right * lineWeight1 - Vector3.forward * lineHight1;
            }
            else if (P == P1)
            {
                v0 = Vector2.zero;
                v1 = Vector3.forward * lineHight1;
                v2 = Vector3.right * lineWeight1 + Vector3.forward * lineHight1;
                v3 = Vector3.right * lineWeight1;
            }
            else
            {
                v0 = -Vector3.right * lineWeight1;
                v1 = -Vector3.right * lineWeight1 + Vector3.forward * lineHight1;
                v2 = Vector3.forward * lineHight1;
                v3 = Vector2.zero;
            }
            // Stored as v0, v3, v1, v2, so triangles 0-2-3 and 0-3-1 resolve to v0-v1-v2 and
            // v0-v2-v3, the two halves of the quad.
            Vector3[] m_vertices = new Vector3[]
            {
                v0,v3,
                v1, v2
            };

            Vector2[] m_uv = new Vector2[]
            {
                new Vector3(0,0),
                new Vector3(1,0),
                new Vector3(0,1),
                new Vector3(1,1)
            };
            int[] m_triangles = new int[] { 0, 2, 3, 0, 3, 1 };
            mesh.Clear();
            mesh.vertices = m_vertices;
            mesh.uv = m_uv;
            mesh.triangles = m_triangles;
            line.GetComponent<MeshFilter>().mesh = mesh;
        }

        /// <summary>
        /// 绘制横线
        /// </summary>
        void DrawHorizontalLine(GameObject P, float LineLength)
        {
            float lineWeight = verticalLineSize.x / P.transform.localScale.x;
            // Each corner draws half the edge minus a 0.40 gap left around the label. For an edge
            // of 3, each bar is 1.3 long: P0's runs from 0 to 1.3 and P3's from -1.3 to 0 along X.
            float lineLength = (LineLength - 0.40f) / 2 / P.transform.localScale.x;
            // Half the tick length, so the bar runs through the middle of the tick, with its
            // thickness lineWeight centered on that offset.
            float lineheight = verticalLineSize.y / P.transform.localScale.z / 2;

            GameObject line = P.transform.Find("horizontalLine") == null ? null : P.transform.Find("horizontalLine").gameObject;
            if (line == null)
            {
                line = new GameObject();
                line.name = "horizontalLine";
                line.transform.localPosition = Vector3.up * 0.1f;
                line.transform.SetParent(P.transform, false);
                line.AddComponent<MeshRenderer>().material = DrawController.Init.ScaleLineMaterial;
                line.AddComponent<MeshFilter>();
            }
            Mesh mesh = new Mesh();

            Vector3 v0;
            Vector3 v1;
            Vector3 v2;
            Vector3 v3;
            // Bars lie outside the wall (-Z for P0/P3, +Z for P1/P2) and run from their corner
            // toward the wall's center; at unit scale the -Z band spans z from -0.065 to -0.055.
            if (P == P0)
            {
                v0 = -Vector3.forward * (lineheight + lineWeight/2);
                v1 = -Vector3.forward * (lineheight - lineWeight / 2);
                v2 = Vector3.right * lineLength - Vector3.forward * (lineheight - lineWeight / 2);
                v3 = Vector3.right * lineLength - Vector3.forward * (lineheight + lineWeight / 2);
            }
            else if (P == P3)
            {
                v0 = -Vector3.right * lineLength - Vector3.forward * (lineheight + lineWeight / 2);
                v1 = -Vector3.right * lineLength - Vector3.forward * (lineheight - lineWeight / 2);
                v2 = -Vector3.forward * (lineheight - lineWeight / 2);
                v3 = -Vector3.forward * (lineheight + lineWeight / 2);
            
            }
            else if (P == P1)
            {
                v0 = Vector3.forward * (lineheight - lineWeight / 2);
                v1 = Vector3.forward * (lineheight + lineWeight / 2);
                v2 = Vector3.right * lineLength + Vector3.forward * (lineheight + lineWeight / 2);
                v3 = Vector3.right * lineLength + Vector3.forward * (lineheight - lineWeight / 2);
            }
            else
            {
                v0 = -Vector3.right * lineLength + Vector3.forward * (lineheight - lineWeight / 2);
                v1 = -Vector3.right * lineLength + Vector3.forward * (lineheight + lineWeight / 2);
                v2 = Vector3.forward * (lineheight + lineWeight / 2);
                v3 = Vector3.forward * (lineheight - lineWeight / 2);
            }
            Vector3[] m_vertices = new Vector3[]
            {
                v0,v3,
                v1, v2
            };

            Vector2[] m_uv = new Vector2[]
            {
                new Vector3(0,0),
                new Vector3(1,0),
                new Vector3(0,1),
                new Vector3(1,1)
            };
            int[] m_triangles = new int[] { 0, 2, 3, 0, 3, 1 };
        
            mesh.Clear();
            mesh.vertices = m_vertices;
            mesh.uv = m_uv;
            mesh.triangles = m_triangles;
            line.GetComponent<MeshFilter>().mesh = mesh;
        }

        /// <summary>
        /// 判断两线是否相交
        /// </summary>
        /// <returns>true:相交</returns>
        public static bool IntersectionPoint(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2, out Vector3 OutPoint)
        {
            // Intersects the two infinite lines through a1-a2 and b1-b2 in the XZ plane, so the
            // point may lie outside either segment. y is copied from a1, or from b1 when only b is
            // vertical. Parallel or both-vertical input returns false with OutPoint at zero.
            if (Mathf.Approximately(a1.x, a2.x))	// 线段1A垂直于y轴
            {
                if (Mathf.Approximately(b1.x, b2.x))	//然线段2B也垂直于y轴，那么这两线段平行或不存在或重合
                {
                    OutPoint = Vector3.zero;
                    return false;
                }
                // Line a is x = a1.x, so z comes from line b's equation at that x.
                OutPoint.x = a1.x;
                OutPoint.z = (OutPoint.x - b1.x) * (b2.z - b1.z) / (b2.x - b1.x) + b1.z;
                OutPoint.y = a1.y;
                return true;

            }

            if (Mathf.Approximately(b1.x, b2.x))//线段1A不垂直于y轴，而线段2B垂直于y轴
            {
                if (Mathf.Approximately(a1.x, a2.x))//此时再判断1A是否垂直于y轴，结果为真则那么这两线段平行或不存在或重合
                {
                    OutPoint = Vector3.zero;
                    return false;
                }
                OutPoint.x = b1.x;
                OutPoint.z = (OutPoint.x - a1.x) * (a2.z - a1.z) / (a2.x - a1.x) + a1.z;
                OutPoint.y = b1.y;
                return true;
            }

            // Slopes dz/dx of both lines; neither denominator is near zero here because both
            // vertical cases have already returned.
            float r = (a1.z - a2.z) / (a1.x - a2.x);
            float s = (b1.z - b2.z) / (b1.x - b2.x);

            //此时虽然此时1A和2B都不垂直于y轴但是两线段可能平行
            if (Mathf.Approximately(r, s))
            {
                OutPoint = Vector3.zero;
                return false;
            }
            //计算交点坐标
            OutPoint.x = (r * a1.x - s * b1.x + b1.z - a1.z) / (r - s);
            // x solves a1.z + r(x - a1.x) = b1.z + s(x - b1.x). Example: a (0,0,0)-(2,0,2) with r
            // = 1 and b (0,0,2)-(2,0,0) with s = -1 give x = 2/2 = 1 and z = 1.
            OutPoint.z = a1.z + (OutPoint.x - a1.x) * r;
            OutPoint.y = a1.y;
            return true;
        }

        /// <summary>
        /// 判断两线段(AB、CD)是否交叉
        /// </summary>
        /// <returns>true:交叉  false:不交叉</returns>
        public static bool CheckCrose(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
        {
            // Runs the same slope tests as IntersectionPoint on x and y, returning true whenever
            // the two lines are neither parallel nor both vertical; the segments' extents are not
            // compared.
            if (Mathf.Approximately(a1.x, a2.x))	// 线段1A垂直于y轴
            {
                if (Mathf.Approximately(b1.x, b2.x))	//然线段2B也垂直于y轴，那么这两线段平行或不存在或重合
                {
                    return false;
                }
                return true;

            }

            if (Mathf.Approximately(b1.x, b2.x))//线段1A不垂直于y轴，而线段2B垂直于y轴
            {
                if (Mathf.Approximately(a1.x, a2.x))//此时再判断1A是否垂直于y轴，结果为真则那么这两线段平行或不存在或重合
                {
                    return false;
                }
                return true;
            }

            float r = (a1.y - a2.y) / (a1.x - a2.x);
            float s = (b1.y - b2.y) / (b1.x - b2.x);

            //此时虽然此时1A和2B都不垂直于y轴但是两线段可能平行
            if (Mathf.Approximately(r, s))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断两线是否相同
        /// </summary>
        public static bool Equals(LineData data1, LineData data2)
        {
            // Two lines match when their endpoints agree in either order; Vector3 == allows a
            // small tolerance. Both arguments must be non-null.
            if ((data1.StartPoint == data2.StartPoint && data1.EndPoint == data2.EndPoint) || (data1.StartPoint == data2.EndPoint && data1.EndPoint == data2.StartPoint))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据指定点到线段的距离
        /// </summary>
        public float pointToLine(Vector3 position)
        {
            // Distance from a point to the segment StartPoint-EndPoint, found from the three side
            // lengths of the triangle they form.
            float space = 0;
            
            float a, b, c;
            a = Vector3.Distance(StartPoint, EndPoint);// 线段的长度
            b = Vector3.Distance(StartPoint, position);// (x1,y1)到点的距离
            c = Vector3.Distance(EndPoint, position);// (x2,y2)到点的距离
            // A point on either endpoint gives 0, and a zero-length segment gives the distance to
            // StartPoint.
            if (c <= 0.000001 || b <= 0.000001)
            {
                space = 0;
                return space;
            }
            if (a <= 0.000001)
            {
                space = b;
                return space;
            }
            // If the angle at StartPoint is right or obtuse, the nearest point on the segment is
            // StartPoint, so b is returned; the next test does the same for EndPoint with c.
            if (c * c >= a * a + b * b)
            {
                space = b;
                return space;
            }
            if (b * b >= a * a + c * c)
            {
                space = c;
                return space;
            }
            // Otherwise the triangle's height over side a is the distance. Example: segment
            // (0,0,0)-(4,0,0) and point (2,0,1) give b = c = √5, p ≈ 4.236, area 2 and distance
            // 2·2/4 = 1.
            float p = (a + b + c) / 2;// 半周长
            float s = Mathf.Sqrt(p * (p - a) * (p - b) * (p - c));// 海伦公式求面积
            space = 2 * s / a;// 返回点到线的距离（利用三角形面积公式求高）
            return space;
        }

        /// <summary>
        /// 获取点到直线的垂点
        /// </summary>
        public Vector3 GetFootOfPerpendicular(Vector3 position)
        {
            Vector3 Foot;
            // a, b and c are the components of StartPoint - EndPoint; if all three are near zero
            // the line has no direction and StartPoint is returned.
            float a = StartPoint.x - EndPoint.x;
            float b = StartPoint.y - EndPoint.y;
            float c = StartPoint.z - EndPoint.z;

            if (Mathf.Abs(a) < 1e-8f && Mathf.Abs(b) < 1e-8f && Mathf.Abs(c) < 1e-8f)
            {
                Foot = StartPoint;
                return Foot;
            }
            // k is the dot product of (position - StartPoint) with that vector, divided by its
            // squared length, so the foot lies on the infinite line and is not clamped to the
            // segment. Example: start (0,0,0), end (4,0,0) and point (1,0,3) give k = -4/16 =
            // -0.25 and foot (1,0,0).
            float k = ((position.x - StartPoint.x) * (StartPoint.x - EndPoint.x)+ (position.y - StartPoint.y) * (StartPoint.y - EndPoint.y)+ (position.z - StartPoint.z) * (StartPoint.z - EndPoint.z));
            k /= (a * a + b * b + c * c);

            Foot.x = StartPoint.x + k * a;
            Foot.y = StartPoint.y + k * b;
            Foot.z = StartPoint.z + k * c;

            return Foot;
        }

        //显示隐藏边长标记和尺寸
        public void LengthSH(bool state)
        {
            // Shows or hides all four corner markers, with the ticks and bars under them, and both
            // labels; the labels must already exist, which takes one UpdateLine past the
            // zero-length check.
            P0.SetActive(state);
            P1.SetActive(state);
            P2.SetActive(state);
            P3.SetActive(state);
            LineGO.transform.Find("InsideText").gameObject.SetActive(state);
            LineGO.transform.Find("OutsideText").gameObject.SetActive(state);
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Destroy()
        {
            // Destroying the root also removes every child marker and label; the LineData fields
            // themselves are left as they are.
            GameObject.Destroy(LineGO);
        }

        public void UpdateSelect(bool enable)
        {
            // Sets the Enable flag of the SelectableGO added in CreatLine.
            LineGO.GetComponent<SelectableGO>().Enable = enable;

        }
        public string GetXMLString()
        {
            // Writes one line element with the endpoints at six decimals and the width at two,
            // then one dw element for each direct child on the DoorAndWindow layer, giving its
            // name, local position, Euler rotation and scale. Children on other layers are
            // skipped. Vector3.ToString gives the "(x, y, z)" form.
            string xmlString = "<line ";
            xmlString += "startPoint='" + StartPoint.ToString("0.000000") + "' endPoint='" + EndPoint.ToString("0.000000") + "' width='" + Width.ToString("0.00") + "' >";
            for (int i = 0; i < LineGO.transform.childCount; i++)
            {
                Transform tf = LineGO.transform.GetChild(i);
                if (tf.gameObject.layer == LayerMask.NameToLayer("DoorAndWindow"))
                {
                    xmlString += "<dw name='" + tf.name + "' position='" + tf.localPosition.ToString("0.00000") + "' rotate='" + tf.localRotation.eulerAngles.ToString() + "' scale='" + tf.localScale.ToString() + "' />";

                }
            }
            xmlString += "</line>";
            return xmlString;
        }
    }
}
