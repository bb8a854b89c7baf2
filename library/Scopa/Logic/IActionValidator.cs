namespace Scopa.Logic
{
    /// <summary>
    /// Checks an action against the state before Game runs it.
    /// </summary>
    public interface IActionValidator : IActionVisitor<ActionValidity>
    {
    }
}
