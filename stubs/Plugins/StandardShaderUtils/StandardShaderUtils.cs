// Stand-in for the StandardShaderUtils helper script: the Standard shader's rendering modes in its _Mode order.
public static class StandardShaderUtils
{
    public enum BlendMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent
    }
}
