using UnityEngine;

/// <summary>
/// Renders the main camera into a square texture and calls back at once with its PNG bytes.
/// </summary>
public static class TakePictureByRenderTexture
{
    public static void TakePicture(System.Action<byte[]> _callback, int _size, int _depth)
    {
        Camera _camera = Camera.main;
        RenderTexture _target = new RenderTexture(_size, _size, _depth);
        _camera.targetTexture = _target;
        _camera.Render();

        RenderTexture.active = _target;
        Texture2D _picture = new Texture2D(_size, _size);
        _picture.ReadPixels(new Rect(0, 0, _size, _size), 0, 0);
        _picture.Apply();

        _camera.targetTexture = null;
        RenderTexture.active = null;
        _callback(_picture.EncodeToPNG());
    }
}
