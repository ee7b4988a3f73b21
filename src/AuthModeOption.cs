/// <summary>
/// Three authentication modes; Auth is the zero default value.
/// </summary>
public enum AuthModeOption
{
   Auth,
   AuthOnce,
   AuthOnceWss
}
