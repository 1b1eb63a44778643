namespace fub {
    /// <summary>
    /// The page's location as unsafeObjects hands it to page scripts, beside its window wrapper.
    /// </summary>
    public class location {
        private fubhtml.IHTMLLocation _location;

        public location(fubhtml.IHTMLLocation location) {
            _location = location;
        }

        public string href { get { return _location.href; } }
    }
}
