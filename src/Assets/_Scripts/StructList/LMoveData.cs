/*
 * Holds a titled position and the scene number it belongs to.
 */
using UnityEngine;

public struct LMoveData
{
    public string Title;
    public Vector3 Position;
    public string SceneNumber;
    public LMoveData(string _title, Vector3 _position, string _scenenumber)
    {
        this.Title = _title;
        this.Position = _position;
        this.SceneNumber = _scenenumber;
    }
}
