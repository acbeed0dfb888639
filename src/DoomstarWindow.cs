using MiroRix.UI;

/// <summary>The game's windows share this base; it adds nothing to Window.</summary>
public class DoomstarWindow : Window {
}
