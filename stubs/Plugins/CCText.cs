// Stand-in for the CCText text plug-in (CCText and CCFont): the members that ForgeTextBase,
// ForgeText, ForgeTextBoxResize and ExtrasViewMenu use. With no font art here, every glyph is a
// one-unit square.
using System.Collections.Generic;
using UnityEngine;

public class CCFont : Object
{
}

public class CCText : MonoBehaviour
{
    public string Text;
    public float Width = 10;
    public CCFont Font;

    // Four corners a glyph, words wrapped onto a new line where they would pass Width.
    public Vector3[] vertices
    {
        get
        {
            List<Vector3> list = new List<Vector3>();
            float x = 0, y = 0;
            foreach (string word in (Text ?? "").Split(' '))
            {
                if (x > 0 && x + word.Length > Width) { x = 0; y -= 1; }
                foreach (char c in word)
                {
                    list.Add(new Vector3(x, y, 0)); list.Add(new Vector3(x + 1, y, 0));
                    list.Add(new Vector3(x, y - 1, 0)); list.Add(new Vector3(x + 1, y - 1, 0));
                    x += 1;
                }
                x += 1;
            }
            return list.ToArray();
        }
    }

    // The mesh is laid out on demand from vertices, so there is nothing left to rebuild.
    public void UpdateText()
    {
    }
}
