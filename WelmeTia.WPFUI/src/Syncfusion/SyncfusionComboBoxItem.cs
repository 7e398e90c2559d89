/*
 * Wraps a display name for combo box entries, and ToString returns that name so the item shows as
 * it.
 */
namespace WelmeTia.WPFUI.Syncfusion
{
  public class SyncfusionComboBoxItem
  {
    public SyncfusionComboBoxItem(string name) => this.EntryName = name;

    public string EntryName { get; private set; }

    public override string ToString() => this.EntryName;

    public static SyncfusionComboBoxItem Create(string name) => new SyncfusionComboBoxItem(name);
  }
}
