/*
 * Change event arguments that a handler can mark as Handled and carry out through Apply.
 */
namespace Dax.Analyzer
{
    public interface ITomChangeEventArgs
    {
        bool Handled { get; set; }

        void Apply();
    }

}
