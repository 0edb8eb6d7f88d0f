/// <summary>
/// Shader set to use: Full on the top qualities, Optimized below.
/// </summary>
public enum ShaderTierType
{
    Optimized,
    Full,
}
