/*
 * Pairs a label with an on/off state, starting empty and off.
 */
namespace ixnefen
{
    public class ASCheckboxData
    {
        public string title { get; set; }
        public bool isOn { get; set; }

        public ASCheckboxData()
        {
            title = "";
            isOn = false;
        }
    }

}
