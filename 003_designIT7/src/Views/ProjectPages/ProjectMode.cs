/*
 * Three named values, New, Open and AlreadyOpen, with no behaviour.
 */
namespace designIT7.Views.ProjectPages
{
    public enum ProjectMode
    {
        New,
        Open,
        AlreadyOpen
    }
}
