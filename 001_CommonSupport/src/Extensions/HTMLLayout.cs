/*
 * Lists the HTML layouts to choose from; BasicLayout1 is its only member.
 */
namespace Common.Support.Extensions
{
    public enum HTMLLayout
    {
        BasicLayout1
    }
}
