namespace Northwoods.Go
{
    public partial class Panel : GraphObject
    {
        #region data binding

        private object _Data;
        // Set once this panel's bindings have been evaluated against its Data; after that no binding may be added.
        private bool _BindingsFrozen;

        /// <summary>
        /// Gets or sets the data object whose properties the bindings in this panel's visual tree read
        /// (an object with properties or an IDictionary&lt;string, object&gt;).
        /// </summary>
        /// <remarks>
        /// Setting a non-null value evaluates every binding of this panel, of its elements and of its
        /// row and column definitions, except inside nested panels that have Data of their own.
        /// </remarks>
        public object Data
        {
            get { return _Data; }
            set
            {
                object old = _Data;
                if (old != value)
                {
                    _Data = value;
                    RaiseChanged("Data", old, value);
                    if (value != null) UpdateTargetBindings();
                }
            }
        }

        /// <summary>
        /// Gets the panel whose Data the bindings of this panel read: the nearest panel, starting with this one,
        /// that has Data or that is a Part; null when there is none.
        /// </summary>
        internal Panel FindBindingPanel()
        {
            for (Panel p = this; p != null; p = p.Panel)
            {
                if (p._Data != null || p is Part) return p;
            }
            return null;
        }

        /// <summary>
        /// Gets whether this binding panel's bindings have already been evaluated, so that no binding may be added.
        /// </summary>
        internal bool IsBindingPanelFrozen()
        {
            return _BindingsFrozen;
        }

        /// <summary>
        /// Reports a change of this panel, or of an object in it such as a row or column definition, to its Part.
        /// </summary>
        internal void RaiseChangedEvent(ChangeType change, string propertyname, object obj, object oldval, object newval, object oldparam = null, object newparam = null)
        {
            Part?.RaisePartChangedEvent(change, propertyname, obj, oldval, newval, oldparam, newparam);
        }

        /// <summary>
        /// Sets the bound properties in this panel's visual tree from its Data, through the bindings' conversions;
        /// with a source property name, only the bindings that read it (except the one given) are evaluated.
        /// Writing back to the data is suppressed meanwhile, so a target change does not echo into its source.
        /// </summary>
        internal void UpdateTargetBindings(string sourceprop = null, Binding except = null)
        {
            object data = _Data;
            if (data == null) return;
            _BindingsFrozen = true;
            Diagram diagram = Diagram;
            bool skip = diagram != null && diagram.SkipsModelSourceBindings;
            if (diagram != null) diagram.SkipsModelSourceBindings = true;
            try
            {
                UpdateTargets(this, data, sourceprop, except);
            }
            finally
            {
                if (diagram != null) diagram.SkipsModelSourceBindings = skip;
            }
        }

        private void UpdateTargets(GraphObject obj, object data, string sourceprop, Binding except)
        {
            UpdateTargets(obj, obj._Binds, data, sourceprop, except);
            if (obj is not Panel panel) return;
            foreach (var rd in panel.RowDefs.Values) UpdateTargets(rd, rd._Binds, data, sourceprop, except);
            foreach (var cd in panel.ColDefs.Values) UpdateTargets(cd, cd._Binds, data, sourceprop, except);
            foreach (var elt in panel._Elements.ToArray())
            {
                // a nested panel with its own data is the binding panel of its own tree
                if (elt is Panel p && p._Data != null) continue;
                UpdateTargets(elt, data, sourceprop, except);
            }
        }

        private static void UpdateTargets(object target, List<Binding> binds, object data, string sourceprop, Binding except)
        {
            if (binds == null) return;
            foreach (var b in binds.ToArray())
            {
                if (b == except || (sourceprop != null && b.SourceProperty != sourceprop)) continue;
                b.UpdateTarget(target, data);
            }
        }

        /// <summary>
        /// Copies this described panel's settings to target (see <see cref="GraphObject.ApplyProtected"/>), then
        /// adds copies of its elements to target.
        /// </summary>
        private protected override void ApplyProtected(GraphObject target)
        {
            base.ApplyProtected(target);
            if (target is Panel panel)
            {
                foreach (var elt in _Elements) panel.Add(elt.Copy());
            }
        }

        /// <summary>
        /// Copies the binding state of this panel to a copy of it: the copy gets its own copy of the Data
        /// (a Part dragged out of a palette must not share data with its original).
        /// </summary>
        internal void CopyDataTo(Panel copy)
        {
            copy._BindingsFrozen = _BindingsFrozen;
            copy._Data = Models.ModelHelper.CopyData(_Data);
        }

        #endregion
    }
}
