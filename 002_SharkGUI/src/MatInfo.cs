/*
 * Value struct of material readings: level is numeric, every other field is text.
 */
namespace SharkGUI
{
    public struct MatInfo
    {
        public string status;
        public string color;
        public string weight;
        public double level;
        public string expiration;
        public string batch;
        public string type;
    }
}
