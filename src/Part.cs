namespace Northwoods.Go
{
    public partial class Part : Panel
    {
        public Part() { }
        public Part(string type) : base(type) { }
        public Part(PanelLayout type) : base(type) { }
        /// <summary>Whether this part is in its diagram's selection.</summary>
        public bool IsSelected { get; set; }
        /// <summary>Whether the user may select this part.</summary>
        public bool Selectable { get; set; } = true;
        internal GraphObject _LocationElement;
        public GraphObject ResizeElement { get; }
        public Layer Layer { get; }
        public Point Location { get; set; }
        public Spot LocationSpot { get; }
        public bool IsAnimated { get; }
        public string Category { get; }
        internal bool IsLinkLike() { throw new NotImplementedException(); }
        internal bool IsNodeLike() { throw new NotImplementedException(); }
        internal virtual bool IsReadyToMeasureArrange() { throw new NotImplementedException(); }
        internal virtual void MadeVisible(bool val) { throw new NotImplementedException(); }
        internal virtual void RaisePartChangedEvent(ChangeType change, string propertyname, object obj, object? oldval, object? newval, object? oldparam = null, object? newparam = null) { throw new NotImplementedException(); }
        private protected virtual void OnBoundsChanged(Rect oldb, Rect newb) { throw new NotImplementedException(); }
        public bool IsVisible() { throw new NotImplementedException(); }
        public virtual void EnsureBounds() { throw new NotImplementedException(); }
        public virtual void Move(Point newpos, bool useLocation = false) { throw new NotImplementedException(); }
        public void ClearAdornments() { throw new NotImplementedException(); }
        public void UpdateAdornments() { throw new NotImplementedException(); }
    }
}
