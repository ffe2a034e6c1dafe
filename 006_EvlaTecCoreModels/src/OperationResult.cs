/*
 * Wraps an operation's outcome: success flag, report, source, content type and a typed Result.
 * Create derives success from whether the data is null. TransferOperationResultTo copies the
 * status onto a result of another type.
 */
using EvlaTec.Core.Common.Enumes;

namespace EvlaTec.Core.Models
{
    public class OperationResult<T>
    {
        public bool Success { get; set; }
        public OperationResultRaport ResultRaport { get; set; }
        public OperationResultSource Source { get; set; }

        public string ContentType { get; set; }

        public T Result { get; set; }


        public OperationResult(OperationResultSource source = OperationResultSource.Undefined)
        {
            Source = source;
        }

        /// <summary>
        /// Every field except Result is copied, so the target keeps its own payload and takes over
        /// this status.
        /// </summary>
        public void TransferOperationResultTo<TOther>(OperationResult<TOther> other)
        {
            other.Success = this.Success;
            other.ResultRaport = this.ResultRaport;
            other.Source = this.Source;
            other.ContentType = this.ContentType;
        }

        public static OperationResult<T> Create(OperationResultSource source, T data)
        {
            // The Undefined passed to the constructor is overwritten by Source. Passing null data,
            // for example a null string, gives Success false and UnspecificError. A value-type T
            // is never null, so it always succeeds.
            var operationResult = new OperationResult<T>(OperationResultSource.Undefined) { Result = data, Source = source, Success = !(data is null) };
            operationResult.ResultRaport = operationResult.Success ? OperationResultRaport.Succeed : OperationResultRaport.UnspecificError;
            return operationResult;
        }
    }
}
