/// <summary>
/// The game server's answer as ServerManager hands it to a request's callback: the parsed body on
/// success, "<status> <reason>" (or the connection error) on failure.
/// </summary>
public class ServerResponse {

	public bool isSuccess;
	public JSONWrapper json;
	public string message = string.Empty;
}
