/*
 * Generic pair of settable Min and Max bounds of any type T.
 */
namespace Fenroro.GameMain
{
    public interface IRange<T>
    {
        T Min { get; set; }
        T Max { get; set; }
    }
}
