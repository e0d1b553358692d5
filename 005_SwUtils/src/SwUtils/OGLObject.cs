/*
 * Save-and-restore helpers for OpenGL state: each constructor that takes a value reads the current
 * material, line width, point size or depth-test flag, applies a new value, and End writes the
 * saved value back. Restoring happens only when the caller invokes End, so nested helpers should
 * be ended in reverse order of creation, in the same GL context.
 */
using System.Runtime.InteropServices;

namespace SwUtils
{
  /// <summary>
  /// Default glColor attribute.
  /// </summary>
  [ComVisible(false)]
  internal class AutoColor
  {

    /// <summary>
    /// Front-face material read at construction and written back by End.
    /// </summary>
    private float[] m_Ambient = new float[4];
    private float[] m_Diffuse = new float[4];
    private float[] m_Specular = new float[4];
    private float[] m_Emmission = new float[4];
    private float[] m_Shininess = new float[4];
    private float[] m_Colors = new float[4];

    public AutoColor()
    {

      // Reads only the front material; End writes these values to both faces.
      OGL.glGetMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT, (uint)OGL.LightParameter.GL_AMBIENT, m_Ambient);
      OGL.glGetMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT, (uint)OGL.LightParameter.GL_DIFFUSE, m_Diffuse);
      OGL.glGetMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT, (uint)OGL.LightParameter.GL_SPECULAR, m_Specular);
      OGL.glGetMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT, (uint)OGL.MaterialParameter.GL_EMISSION, m_Emmission);
      OGL.glGetMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT, (uint)OGL.MaterialParameter.GL_SHININESS, m_Shininess);
      // Second copy of the diffuse colour, restored through GL_AMBIENT_AND_DIFFUSE in End.
      OGL.glGetMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT, (uint)OGL.LightParameter.GL_DIFFUSE, m_Colors);



      var _Ambient = new float[4];
      var _Diffuse = new float[4];
      var _Specular = new float[4];
      var _Emmission = new float[4];
      var _Shininess = new float[4];

      // These are the OpenGL default material values: ambient 0.2, diffuse 0.8, and black specular
      // and emission with zero shininess.
      _Ambient [0] = 0.2F;
      _Ambient [1] = 0.2F;
      _Ambient [2] = 0.2F;
      _Ambient [3] = 1.0F;

      _Diffuse [0] = 0.8F;
      _Diffuse [1] = 0.8F;
      _Diffuse [2] = 0.8F;
      _Diffuse [3] = 1.0F;

      _Specular[0] = 0.0F;
      _Specular[1] = 0.0F;
      _Specular[2] = 0.0F;
      _Specular[3] = 1.0F;

      _Emmission[0] = 0.0F;
      _Emmission[1] = 0.0F;
      _Emmission[2] = 0.0F;
      _Emmission[3] = 1.0F;

      _Shininess[0] = 0.0F;


      // Applies the defaults to both faces before any colour is set.
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.LightParameter.GL_AMBIENT, _Ambient);
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.LightParameter.GL_DIFFUSE, _Diffuse);
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.LightParameter.GL_SPECULAR, _Specular);
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.MaterialParameter.GL_EMISSION, _Emmission);
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.MaterialParameter.GL_SHININESS, _Shininess);
    }

    /// <summary>
    /// Saves and resets the material through the parameterless constructor first, then sets the
    /// requested colour.
    /// </summary>
    public AutoColor(float Red, float Green, float Blue)
      : this()
    {
      SetColor(Red, Green, Blue);

    }

    /// <summary>
    /// Sets ambient and diffuse in one call through GL_AMBIENT_AND_DIFFUSE.
    /// </summary>
    public void SetColor(float Red, float Green, float Blue)
    {
      var color = new float[4];
      color[0] = Red;
      color[1] = Green;
      color[2] = Blue;
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.MaterialParameter.GL_AMBIENT_AND_DIFFUSE, color);
    }

    public void End()
    {
      // The combined value goes first, so the separate ambient and diffuse writes after it decide
      // the final state.
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.MaterialParameter.GL_AMBIENT_AND_DIFFUSE, m_Colors);
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.LightParameter.GL_AMBIENT, m_Ambient);
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.LightParameter.GL_DIFFUSE, m_Diffuse);
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.LightParameter.GL_SPECULAR, m_Specular);
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.MaterialParameter.GL_EMISSION, m_Emmission);
      OGL.glMaterialfv((uint)OGL.DrawBufferMode.GL_FRONT_AND_BACK, (uint)OGL.MaterialParameter.GL_SHININESS, m_Shininess);
    }

  }

  /// <summary>
  /// Default glLineWidth attribute.
  /// </summary>
  [ComVisible(false)]
  internal class AutoLineWidth
  {

    private float m_LineWidth;

    /// <summary>
    /// Saves nothing, so only the float constructor records a width for End.
    /// </summary>
    public AutoLineWidth()
    {

    }

    public AutoLineWidth(float LineWidth)
    {

      // Reads the current width before changing it, so End can put it back.
      OGL.glGetFloatv((uint)OGL.Consts.GL_LINE_WIDTH, out m_LineWidth);
      SetLineWidth(LineWidth);
    }

    public void SetLineWidth(float LineWidth)
    {
      OGL.glLineWidth(LineWidth);
    }

    public void End()
    {
      OGL.glLineWidth(m_LineWidth);
    }

  }

  [ComVisible(false)]
  internal class AutoPointSize
  {

    private float m_PointSize;

    public AutoPointSize()
    {
    }

    public AutoPointSize(float PointSize)
    {
      // Saves the current point size before changing it, so End can put it back.
      OGL.glGetFloatv((uint)OGL.Consts.GL_POINT_SIZE, out m_PointSize);
      SetPointSize(PointSize);
    }

    public void SetPointSize(float PointSize)
    {
      OGL.glPointSize(PointSize);
    }

    public void End()
    {
      OGL.glPointSize(m_PointSize);
    }

  }

  [ComVisible(false)]
  internal class AutoDepthTest
  {

    /// <summary>
    /// Holds the depth-test state as it was before construction, not the requested one.
    /// </summary>
    private bool enable;

    public AutoDepthTest(bool enable)
    {
      // this.enable receives the previous state, while the bare enable below is the parameter that
      // picks the new state.
      OGL.glGetBooleanv((uint)OGL.Consts.GL_DEPTH_TEST, out this.enable);
      if (enable)
        OGL.glEnable((uint)OGL.Consts.GL_DEPTH_TEST);
      else
        OGL.glDisable((uint)OGL.Consts.GL_DEPTH_TEST);

    }

    /// <summary>
    /// Restores the depth-test state saved at construction.
    /// </summary>
    public void End()
    {
      if (enable)
        OGL.glEnable((uint)OGL.Consts.GL_DEPTH_TEST);
      else
        OGL.glDisable((uint)OGL.Consts.GL_DEPTH_TEST);
    }

  }
}
