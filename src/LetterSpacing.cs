/*
 * UI mesh effect that widens or narrows the gaps between the letters of a Text component on the
 * same object. Unity calls ModifyMesh when the graphic's vertices are rebuilt. The method reads
 * the vertex stream and moves each character's six vertices sideways. The shift grows with the
 * character's index in its line and depends on the text's horizontal alignment. The stream is then
 * written back, and setting spacing marks the vertices dirty so the mesh is rebuilt with the new
 * value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts the effect under UI/Effects in the Add Component menu, with 14 as its order there.
/// </summary>
[AddComponentMenu("UI/Effects/Letter Spacing",14)]
public class LetterSpacing : BaseMeshEffect
{
    /// <summary>
    /// Gap added per character, in hundredths of the font size; ModifyMesh converts it to local
    /// units.
    /// </summary>
    [SerializeField]
    private float m_spacing;

    protected LetterSpacing() { }
    public float spacing
    {
        get { return m_spacing; }
        set
        {
            // An equal value returns early to avoid a needless rebuild; any other value marks the
            // graphic's vertices dirty so ModifyMesh runs again.
            if (m_spacing == value) return;
            m_spacing = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {

        // An inactive effect leaves the mesh exactly as the graphic built it.
        if (!IsActive())
            return;


        /*
         * 由VertexHelper.GetUIVertexStream()方法获取的List中有6个UIVertex结构体表示一个顶点。
         * 由于只有顶点的在2D平面上的x方向需要调整，所以没有必要利用VertexHelper.PopulateUIVertex()获取整个UIVertex进行操作。
         * 将顶点修改完之后再放回去。
         */
        List<UIVertex> verts = new List<UIVertex>();
        /*
         * 根据过滤条件获取到的所有vertex装入verts
         */
        vh.GetUIVertexStream(verts);

        // Line lengths and alignment come from the Text; without one, the method returns before
        // writing anything back, so the mesh is left unmodified.
        Text text = GetComponent<Text>();
        if (text == null) return;
        //make a array buy splits using newline character(换行符)
        string[] displayLines = text.text.Split(new[] { '\n' });
        Vector3 localPos;
        /*
         * 6个顶点表示一个矩形，由两个三角形组成
         */
        float spac = spacing * text.fontSize  / 100 ;
        // spac above is the step per character in local units: spacing 10 with fontSize 30 gives
        // 10*30/100 = 3. halignCoeff sets how much of a line's added width is pushed left: 0 for
        // left, 0.5 for center and 1 for right alignment.
        float halignCoeff = 0f;
        int currVertId = 0;
        // All nine anchors are covered, grouped only by horizontal position, because the vertical
        // position does not change the x shift.
        switch (text.alignment)
        {
            //Upper Left       Upper Center  Upper Right
            case TextAnchor.UpperLeft:
            case TextAnchor.MiddleLeft:
            case TextAnchor.LowerLeft:
                halignCoeff = 0f;
                break;
            case TextAnchor.UpperCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.LowerCenter:
                halignCoeff = 0.5f;
                break;
            case TextAnchor.UpperRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.LowerRight:
                halignCoeff = 1f;
                break;
        }
        //循环每一行
        for (int dLine = 0; dLine < displayLines.Length; dLine++)
        {
            /* 
             * 字母多行，每一行执行一次
             */
            string displayLine = displayLines[dLine];
            /*
             * 每一个字母的水平位置调整，因使用Align属性，当文字居左时，从左至右依次增加，反之则减
             */
            float totOff = (displayLine.Length - 1) * spac * halignCoeff;

            //循环每一个文字顶点，从左往右给每个字母加偏移
            for (int c = 0; c < displayLine.Length; c++)
            {
                //index between(0,verts.Count)
                int indexTopLeft = currVertId * 6;
                // Each character owns six consecutive vertices, the two triangles of its quad,
                // starting at currVertId*6; currVertId runs across all lines, not per line.
                int indexbuttomLeft = currVertId * 6 + 1;
                int indexButtomRight = currVertId * 6 + 2;
                int indexTopLetRight = currVertId * 6 + 3;
                int indexTopLeft0 = currVertId * 6 + 4;
                int indexButtomRight1 = currVertId * 6 + 5;
                //如果顶点序号大于最大的序号，即为文字的数量，超出则停止，已改的顶点照样写回
                if (indexTopLetRight > verts.Count - 1)
                {
                    // Ends this line once the stream has no quad left for the character; shifts
                    // already made are still written back below.
                    break;
                }
                //每个文字顶点，UIVertex为结构体对象
                UIVertex vertexTopLeft = verts[indexTopLeft];
                UIVertex vertexbuttomLeft = verts[indexbuttomLeft];
                UIVertex vertexButtomRight = verts[indexButtomRight];
                UIVertex vertexTopLetRight = verts[indexTopLetRight];
                UIVertex vertexTopLeft0 = verts[indexTopLeft0];
                UIVertex vertexButtomRight1 = verts[indexButtomRight1];


                // The offset is spac*c minus totOff, where totOff = (length-1)*spac*halignCoeff.
                // With spac 3 and a five-character line, left alignment gives 0,3,6,9,12. Center
                // gives a totOff of 6 and offsets -6,-3,0,3,6, so the line stays centered. Right
                // gives a totOff of 12 and offsets -12 to 0, so the last character keeps its place
                // at the edge.
                localPos = Vector3.right * (spac * c - totOff);


                // Adding the same offset to all six vertices moves the quad without distorting it.
                vertexTopLeft.position += localPos;
                vertexbuttomLeft.position += localPos;
                vertexButtomRight.position += localPos;
                vertexTopLetRight.position += localPos;
                vertexTopLeft0.position += localPos;
                vertexButtomRight1.position += localPos;

                // UIVertex is a struct, so the changed copies must be stored back into the list or
                // the shift is lost.
                verts[indexTopLeft] = vertexTopLeft;
                verts[indexbuttomLeft] = vertexbuttomLeft;
                verts[indexButtomRight] = vertexButtomRight;
                verts[indexTopLetRight] = vertexTopLetRight;
                verts[indexTopLeft0] = vertexTopLeft0;
                verts[indexButtomRight1] = vertexButtomRight1;

                currVertId += 1;
            }
            // Skips one quad after each line, so the code treats each '\n' as taking one
            // six-vertex slot in the stream.
            currVertId += 1;
        }

        // Clearing first replaces the mesh instead of appending the shifted triangles after the
        // original ones.
        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
        verts.Clear();

    }
}
