/*
 * Queues line-drawing commands from static calls and replays them as one immediate-mode GL line
 * batch. PushColor and DrawLine append to the singleton's shared list in call order, so a color
 * applies to the vertices queued after it. Flush creates the material if needed, replays the list
 * inside GL.Begin(GL.LINES), then empties it.
 */
using System.Collections.Generic;
using UnityEngine;


public class GLBatch : MonoSingleton<GLBatch>, ICache
{
    interface IGLCommand
    {
        void Render();
    }

	class GLVertex3Command : IGLCommand
	{
		public Vector3 m_vertex;

		public void Render()
		{
            GL.Vertex3(m_vertex.x, m_vertex.y, m_vertex.z);
		}
	}

    class GLColorCommand : IGLCommand
    {
        public Color m_color;

        public void Render()
        {
            GL.Color(m_color);
        }
    }

    List<IGLCommand> m_commands   = new List<IGLCommand>();
    Material         m_lineMat;

    public static bool IsRendering
    {
        get
        {
            // Uses activeSelf, so only the object's own active flag counts, not its parents'.
            return Instance.gameObject.activeSelf;
        }
    }

    public static void PushColor(Color color)
    {
        Instance.m_commands.Add(new GLColorCommand() { m_color = color });
    }

    public static void DrawLine(Vector3 begin, Vector3 end)
    {
        // GL.LINES joins vertices in pairs, so both ends are queued together.
        Instance.m_commands.Add(new GLVertex3Command() { m_vertex = begin });
        Instance.m_commands.Add(new GLVertex3Command() { m_vertex = end });
    }

    void createLineMaterial()
    {
        // The material is built once and reused; HideAndDontSave keeps it hidden and out of scene
        // unloading.
        if (!m_lineMat)
        {
            m_lineMat = new Material("Shader \"Lines/Colored Blended\" {SubShader { Pass { " +
                "    Blend SrcAlpha OneMinusSrcAlpha " +
                "    ZWrite Off Cull Off Fog { Mode Off } " +
                "    BindChannels {" +
                "      Bind \"vertex\", vertex Bind \"color\", color }} } }");
            m_lineMat.hideFlags = HideFlags.HideAndDontSave;
            m_lineMat.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    void drawLines()
    {
        m_lineMat.SetPass(0);
        GL.Begin(GL.LINES);
        foreach (IGLCommand command in m_commands)
        {
            command.Render();
        }
        GL.End ();
    }

    public void Flush()
    {
        createLineMaterial();

        GL.PushMatrix();
        drawLines();
        GL.PopMatrix();

        // Without clearing, every later Flush would redraw all earlier lines again.
        m_commands.Clear();
    }
}
