/*
 * Stores a web proxy and network credentials as overridden properties backed by plain fields.
 */
using System.Net;

public class UpdatingContext : UpdatingContextBase
{
    private NetworkCredential _credentials;
    private IWebProxy _proxy;

    public override IWebProxy Proxy
    {
        get => _proxy;
        // Any value, including null, is stored as given.
        set => _proxy = value;
    }

    public override NetworkCredential Credentials
    {
        get => _credentials;
        set => _credentials = value;
    }
}
