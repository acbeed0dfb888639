/// <summary>
/// Something that writes itself as JSON text.
/// </summary>
public interface IJSONEncodable {
	string ConvertToJSON();
}
