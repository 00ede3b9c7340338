namespace Northwoods.Go
{
    public partial class Panel : GraphObject
    {
        public object Data { get; set; }
        internal Panel FindBindingPanel() { throw new NotImplementedException(); }
        internal bool IsBindingPanelFrozen() { throw new NotImplementedException(); }
        internal void RaiseChangedEvent(ChangeType change, string propertyname, object obj, object oldval, object newval, object oldparam = null, object newparam = null) { throw new NotImplementedException(); }
    }
}
