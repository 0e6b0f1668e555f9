namespace Lotus.Threading
{
    /// <summary>
    /// Takes no arguments and returns nothing, so any input or result has to go through captured
    /// state.
    /// </summary>
    public delegate void ThreadTaskDelegate();
}
