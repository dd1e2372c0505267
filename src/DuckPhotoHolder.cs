/*
 * Holds a material whose main texture is a render texture showing the duck. IsDirty marks that the
 * picture is stale. RetakePhoto stops the duck's effects, has DuckPhotoBooth render into that
 * texture, and clears the flag.
 */
using UnityEngine;

public class DuckPhotoHolder : MonoBehaviour
{	
	public Duck		m_duck;
	public bool 	IsDirty {get; set;}
	
	private Material m_photoMaterial;
	public Material PhotoMaterial
	{
		get
		{
			if (m_photoMaterial == null)
			{
				Renderer renderer = GetComponent<Renderer>();
				RenderTexture rt = new RenderTexture(256,256,24);
				m_photoMaterial = renderer.material;
				m_photoMaterial.SetTexture("_MainTex", rt);
			}
			return m_photoMaterial;
		}
	}
	public void ReleasePhotoMaterial()
	{
		m_photoMaterial = null;
	}
	
	public void Awake()
	{
		IsDirty = true;
	}
	
	public void RetakePhoto()
	{		
		if (m_duck != null)
		{
			// Reading the property creates the 256x256 render texture, with a 24-bit depth buffer,
			// before it is fetched below.
			if (PhotoMaterial != null)
			{
			}
			
			if (m_duck.VFX)
				m_duck.VFX.StopAllVFX();
	
			RenderTexture rt = renderer.materials[0].GetTexture("_MainTex") as RenderTexture;
			
			MonoSingleton<DuckPhotoBooth>.Instance.TakeAPhoto(m_duck, rt);
			
			IsDirty = false;
		}
	}
}
