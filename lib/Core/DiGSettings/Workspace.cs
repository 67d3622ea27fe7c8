/*
 * The desktop client's active workspace, as its GetActiveWorkspace answer gives it in JSON: the local
 * folder it syncs projects into, the OCP API it talks to, the login token and the user.
 */
namespace Alrato.DiG.Core.DiGSettings;

public class Workspace
{
    public string LocalDirectory { get; set; } = string.Empty;
    public string ApiBaseUrl { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public UserInfo? UserInfo { get; set; }
}

/// <summary>The logged-in user; configs record its name as their creator.</summary>
public class UserInfo
{
    public string Name { get; set; } = string.Empty;
}
