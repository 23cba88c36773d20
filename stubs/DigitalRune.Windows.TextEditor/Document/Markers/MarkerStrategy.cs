// Stand-in for DigitalRune.Windows.TextEditor: the markers of a document; the editor draws them over the text.
namespace DigitalRune.Windows.TextEditor.Document.Markers
{
    public class MarkerStrategy
    {
        readonly List<Marker> _markers = new List<Marker>();
        readonly Action _changed;

        internal MarkerStrategy(Action changed)
        {
            _changed = changed;
        }

        internal IEnumerable<Marker> Markers => _markers;

        public void AddMarker(Marker marker)
        {
            _markers.Add(marker);
            _changed();
        }

        public void Clear()
        {
            _markers.Clear();
            _changed();
        }
    }
}
