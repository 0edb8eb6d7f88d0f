// Stand-in for UnityEngine.Rendering's enums: there is no renderer here.
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        OpenGL2,
        OpenGLES2,
        OpenGLES3,
        OpenGLCore
    }

    public enum GraphicsTier
    {
        Tier1,
        Tier2,
        Tier3
    }
}
