using UnityEngine;

public class DuckPhotoBooth : MonoSingleton<DuckPhotoBooth> {

	public Camera m_camera;

	public void TakeAPhoto(Duck duck, RenderTexture targetTexture)
	{
        // Render camera buffer to texture
        if (targetTexture != null && m_camera != null)
        {
            // The parent, pose and active state are saved so the duck goes back where it was after
            // the shot.
            Transform parent = duck.transform.parent;
            Vector3 position = duck.transform.localPosition;
            Quaternion rotation = duck.transform.localRotation;
            bool isActive = duck.transform.gameObject.activeSelf;

            // The duck is moved to the booth's origin and shown so the booth camera frames it.
            duck.transform.parent = transform;
            duck.transform.localPosition = Vector3.zero;
            duck.transform.gameObject.SetActive(true);

            duck.transform.rotation = Quaternion.Euler(0, 0, 0);
            // The target is set only for this render and then cleared.
            m_camera.targetTexture = targetTexture;
            m_camera.Render();
            m_camera.targetTexture = null;

            duck.transform.parent = parent;
            duck.transform.localPosition = position;
            duck.transform.localRotation = rotation;
            duck.transform.gameObject.SetActive(isActive);
        }
	}
}
