/*
 * Which scenario ScenarioBriefWindow shows and later starts.
 */
using MiroRix.UI;

public class ScenarioBriefWindowParams : WindowParams {

	public Scenario scenario;
}
