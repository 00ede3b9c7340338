namespace Northwoods.Go.Tools
{
    public partial class Tool
    {
        public bool IsBeyondDragSize(Point? first = null, Point? last = null) { throw new NotImplementedException(); }
        public void CancelWaitAfter() { throw new NotImplementedException(); }
        public void DoCancel() { throw new NotImplementedException(); }
        public void DoMouseDown() { throw new NotImplementedException(); }
        public void DoMouseMove() { throw new NotImplementedException(); }
        public void DoMouseUp() { throw new NotImplementedException(); }
        public void StandardMouseOver() { throw new NotImplementedException(); }
    }
}
