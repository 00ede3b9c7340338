namespace Northwoods.Go
{
    public partial class CommandHandler
    {
        public bool IsValidMember(Group group, Part part) { throw new NotImplementedException(); }
    }
}
