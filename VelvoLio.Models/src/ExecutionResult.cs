/*
 * Reports whether an operation succeeded, together with an untyped result value.
 */
namespace VelvoLio.Models
{
    public class ExecutionResult
    {
        public bool ExecutionStatus { get; set; }
        public object Value { get; set; }
    }
}
