namespace ApiCore.Deploy.UploadToWeb;

public static class Extensions
{
    /// <summary>
    /// Runs action on the object and gives the same object back.
    /// </summary>
    public static T Also<T>(this T it, Action<T> action)
    {
        action(it);
        return it;
    }

    public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
}
