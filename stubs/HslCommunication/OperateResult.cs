// Replacement for the PLC communication library the node uses, which no registry serves: only
// what WeldNode calls, written from its call sites.
namespace HslCommunication
{
    /// <summary>The outcome of a connect or a request.</summary>
    public class OperateResult
    {
        public OperateResult(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; }
    }
}
