/*
 * Declares the generic delegate that all FenreNixT result events use, with T being the result
 * type.
 */
namespace CalvoRix
{
    public abstract class FenreNixTEventHandler
    {
        /// <summary>
        /// OnFenreNixTEvent
        /// </summary>
        /// <param name="baseRet">result</param>
        public delegate void OnFenreNixTRetEventHandler <T>(T baseRet);
    }
}
