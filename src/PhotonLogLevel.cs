/// <summary>Available logging levels for PUN's SupportLogger component.</summary>
public enum PhotonLogLevel
{
   /// <summary>Only errors get logged.</summary>
   ErrorsOnly,

   /// <summary>Informational messages and warnings are logged.</summary>
   Informational,

   /// <summary>Everything is reported. Use only when you encounter problems. It can be a lot of output.</summary>
   Full,
}
