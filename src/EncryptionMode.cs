public enum EncryptionMode
{
    /// <summary>
    /// Implicitly 0 and so the default; the gap up to 10 is intentional.
    /// </summary>
    PayloadEncryption,

    /// <summary>contrary to PayloadEncryption, the DatagramEncryption can also encrypt a connection's handshake which includes username and password</summary>
    DatagramEncryption = 10
}
