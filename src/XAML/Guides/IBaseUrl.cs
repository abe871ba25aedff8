/*
 * Contract with one method, Get, which returns a string.
 */
namespace Nortabex.XAML.Guides
{
    public interface IBaseUrl
    {
        string Get();
    }
}
