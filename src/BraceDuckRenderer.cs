using UnityEngine;

public class BraceDuckRenderer : MonoBehaviour {

	public Camera m_camera;

	public Texture2D TakeAPhoto()
	{
		// ReadPixels copies from RenderTexture.active, so the target must be made active after
		// rendering and before reading, then cleared.
		m_camera.Render();
		RenderTexture.active = m_camera.targetTexture;

		// A new texture is allocated on every call; the caller owns it.
		Texture2D image = new Texture2D(m_camera.targetTexture.width, m_camera.targetTexture.height, TextureFormat.RGB24, false);
		image.ReadPixels(new Rect(0, 0, m_camera.targetTexture.width, m_camera.targetTexture.height), 0, 0);
		RenderTexture.active = null;

		return image;
	}

	public Texture2D TakeAPhoto2 (RenderTexture targetTexture)
	{
		// The camera's own target comes back after this render, for TakeAPhoto to read.
		RenderTexture ownTexture = m_camera.targetTexture;
		m_camera.targetTexture = targetTexture;
		m_camera.Render();
		m_camera.targetTexture = ownTexture;

		return null;
	}

	// Use this for initialization
	void Start () {
		// Takes the first material's main texture as the render target; a non-render texture
		// yields null here.
		RenderTexture texture = renderer.materials[0].GetTexture("_MainTex") as RenderTexture;
		TakeAPhoto2(texture);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
