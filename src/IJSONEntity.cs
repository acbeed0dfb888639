/// <summary>
/// Something that fills itself from a JSON table.
/// </summary>
public interface IJSONEntity {
	void PopulateFromJSON(JSONWrapper json);
}
