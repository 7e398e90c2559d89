/*
 * Plain holder for worksheet header and footer text and a foreground colour; it raises no change
 * notifications, and each text starts empty rather than null.
 */
namespace EvteRia.ViewModel
{
    public class UC_WorksheetEditorViewModel
    {
        public string HeaderText1 { get; set; } = string.Empty;
        public string HeaderText2 { get; set; } = string.Empty;
        public string HeaderText3 { get; set; } = string.Empty;
        public string FooterText { get; set; } = string.Empty;
        public System.Drawing.Color Foreground { get; set; } = System.Drawing.Color.Black;


        public UC_WorksheetEditorViewModel()
        {
        }




    }
}
