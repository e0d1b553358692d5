/*
 * Declares OpenGL constants and opengl32 entry points for immediate-mode drawing, and adds array
 * overloads that pin managed arrays before calling the pointer versions. DrawCone and DrawPoints
 * set the GL state they need and bracket it with the Auto helpers, closing the helpers in reverse
 * order of creation. They need a current GL context on the calling thread.
 */
using System;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.sldworks;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;

namespace SwUtils
{
	[ComVisible(false)]
	class OGL
	{
		/// <summary>
		/// Material pnames for glMaterialfv and glGetMaterialfv; the ambient, diffuse and specular
		/// material pnames come from LightParameter and are shared with lights.
		/// </summary>
		public enum MaterialParameter {
		  GL_EMISSION = 0x1600,
		  GL_SHININESS = 0x1601,
		  GL_AMBIENT_AND_DIFFUSE = 0x1602,
		  GL_COLOR_INDEXES = 0x1603
		}

		/// <summary>
		/// OpenGL <b>glFrontFace()</b> direction parameter.
		/// </summary>
		public enum WindingDirection
		{
			GL_CW						= 0x900, 
		
			GL_CCW						= 0x901,
		
		}

		public enum Shading
		{
			GL_SMOOTH					= 0x1D01, 
			GL_FLAT						= 0x1D00, 
		}

		public enum LightParameter
		{
			GL_AMBIENT					= 0x1200, 
			GL_DIFFUSE					= 0x1201, 
			GL_SPECULAR					= 0x1202, 
			GL_POSITION					= 0x1203, 
			GL_SPOT_DIRECTION			= 0x1204, 
			GL_SPOT_EXPONENT			= 0x1205, 
			GL_SPOT_CUTOFF				= 0x1206, 
			GL_CONSTANT_ATTENUATION		= 0x1207, 
			GL_LINEAR_ATTENUATION		= 0x1208, 
			GL_QUADRATIC_ATTENUATION	= 0x1209, 
		}

		public enum Consts
		{
			GL_POINT_SIZE				= 0xB11,
			GL_LINE_WIDTH				= 0xB21,
			GL_DEPTH_TEST				= 0xB71,

		}

		public enum BeginMode {
			GL_POINTS		= 0x0000,
			GL_LINES		= 0x0001,
			GL_LINE_LOOP	= 0x0002,
			GL_LINE_STRIP	= 0x0003,
			GL_TRIANGLES	= 0x0004,
			GL_TRIANGLE_STRIP = 0x0005,
			GL_TRIANGLE_FAN	= 0x0006,
			GL_QUADS		= 0x0007,
			GL_QUAD_STRIP	= 0x0008,
			GL_POLYGON		= 0x0009
		}

		/// <summary>
		/// OpenGL <b>glArray<i>X</i>EnableClient()</b> cap parameter.
		/// </summary>
		public enum CapArray {
			GL_VERTEX_ARRAY = 0x8074,
			GL_NORMAL_ARRAY = 0x8075,
			GL_COLOR_ARRAY  = 0x8076,
			GL_INDEX_ARRAY  = 0x8077
		}

		/// <summary>
		/// OpenGL data type.
		/// </summary>
		public enum VarType {
			GL_FLOAT           = 0x1406,
		}


		/// <summary>
		/// Only GL_FRONT and GL_FRONT_AND_BACK are used by the drawing helpers, as the face
		/// argument of the material calls.
		/// </summary>
		public enum DrawBufferMode {
			GL_NONE				= 0, 							
			GL_FRONT_LEFT		= 0x400,
			GL_FRONT_RIGHT		= 0x401, 							
			GL_BACK_LEFT		= 0x402, 							
			GL_BACK_RIGHT		= 0x403, 							
			GL_FRONT			= 0x404, 							
			GL_BACK				= 0x405, 							
			GL_LEFT				= 0x406, 							
			GL_RIGHT			= 0x407, 							
			GL_FRONT_AND_BACK	= 0x408, 							
			GL_AUX0				= 0x409, 							
			GL_AUX1				= 0x40A, 							
			GL_AUX2				= 0x40B, 							
			GL_AUX3				= 0x40C 						
		}
		
		public const string GL_DLL = "opengl32";

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glBegin(uint mode);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glEnd();

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glGetFloatv (uint pname, out Single paramsx);

		/// <summary>
		/// GLboolean is one byte, so the bool is marshalled as a single byte.
		/// </summary>
		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glGetBooleanv (uint pname, [MarshalAs(UnmanagedType.I1)] out bool paramsx);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public extern unsafe static void glGetDoublev(uint pname, [Out] double* paramsx);

		/// <summary>
		/// The fixed block pins the array so the garbage collector cannot move it while the native
		/// call writes into it; the array must hold every value the pname returns.
		/// </summary>
		public static void glGetDoublev (uint pname, double[] paramsx)
		{
			unsafe {
				fixed (double* pd = paramsx)
					glGetDoublev (pname, pd);
			}
		}

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public extern unsafe static void glGetMaterialfv (uint face, uint pname, [Out] float* paramsx);

		/// <summary>
		/// Same pinning pattern as glGetDoublev, for the float material query used to save material
		/// state.
		/// </summary>
		public static void glGetMaterialfv (uint face, uint pname, [Out] float[] paramsx)
		{
			unsafe {
				fixed (float* pd = paramsx)
					glGetMaterialfv (face, pname, pd);
			}
		}

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glLineWidth(Single width);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public extern unsafe static void glMaterialfv(uint face, uint pname, [In] float *param);

		/// <summary>
		/// Pins the array only for this call; the native side reads it and writes nothing back.
		/// </summary>
		public static void glMaterialfv(uint face, uint pname, [In] float[] paramsx)
		{
			unsafe {
				fixed (float* pd = paramsx)
					glMaterialfv (face, pname, pd);
			}
		}

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glVertex3d(double x, double y, double z);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glDepthMask(bool flag);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glEnable(uint cap);
		
		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glDisable(uint cap);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glPointSize(Single size);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glFrontFace(int direction);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glShadeModel(int shading);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glColor3f(Single R, Single G, Single B);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glEnableClientState(int cap);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glVertexPointer(int size, int type, int stride, double[] pointer);

		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glNormalPointer(int type, int stride, double[] pointer);
    
		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glColorPointer(int size, int type, int stride, double[] pointer);
        
		[DllImport("opengl32", CallingConvention = CallingConvention.StdCall)]
		public static extern void glArrayElement(int i);

		/// <summary>
		/// Draws a cone with radius 0.01 around the origin and its apex at z = 0.1, as two triangle
		/// fans for the side and the base.
		/// </summary>
		public static void DrawCone()
		{
			// Created first and ended last, so the material is restored after the depth-test
			// state.
			var green = new AutoColor (0, 255, 0);

			glShadeModel((int)Shading.GL_SMOOTH);
			glFrontFace ((int)WindingDirection.GL_CW);

			// With back-face culling on, each fan is visible from one side only, so the winding is
			// set per fan.
			glEnable(0xB44); // GL_CULL_FACE
			var depth = new AutoDepthTest(true);

			glBegin((uint)BeginMode.GL_TRIANGLE_FAN);
			glVertex3d(0, 0, 0.1);
			// Sine for x and cosine for y run clockwise when seen from +z, in steps of π/10, which
			// gives about 20 segments.
			for (double angle = 0.0; angle <= 2.0 * Math.PI; angle += Math.PI / 10.0) {
				double x = 0.01 * Math.Sin(angle);
				double y = 0.01 * Math.Cos(angle);
				glVertex3d(x, y, 0);
			}
			glEnd();
			// Seen from below, the same ring runs counter-clockwise, so the base faces outward
			// after the front face is switched to CCW.
			glFrontFace ((int)WindingDirection.GL_CCW);

			glBegin((uint)BeginMode.GL_TRIANGLE_FAN);
			glVertex3d(0.0, 0.0, 0.0);
			for (double angle = 0.0; angle <= 2.0 * Math.PI; angle += Math.PI / 10.0) {
				double x = 0.01 * Math.Sin(angle);
				double y = 0.01 * Math.Cos(angle);
				glVertex3d(x, y, 0);
			}
			glEnd();
			// The method leaves the front face at GL_CCW.
			depth.End();
			glDisable(0xB44); // GL_CULL_FACE
			green.End();
		}

		/// <summary>
		/// Draws the points as one triangle fan with the first point as hub, drawn twice with
		/// opposite windings so the fan stays visible from both sides under culling.
		/// </summary>
		public static void DrawPoints (Point3D[] points) {
			var red = new AutoColor (1, 0, 0);
			glEnable(0xB44); // GL_CULL_FACE
			var depth = new AutoDepthTest(true);
			glFrontFace ((int)WindingDirection.GL_CW);
			glBegin((uint)BeginMode.GL_TRIANGLE_FAN);
			foreach (var pt in points) {
				glVertex3d (pt.X, pt.Y, pt.Z);
			}
			glEnd();
			glFrontFace ((int)WindingDirection.GL_CCW);
			glBegin((uint)BeginMode.GL_TRIANGLE_FAN);
			foreach (var pt in points) {
				glVertex3d (pt.X, pt.Y, pt.Z);
			}
			glEnd();
			depth.End();
			glDisable(0xB44); // GL_CULL_FACE
			red.End();
		}
		public static void DrawCube()
		{
		}

	}
}
