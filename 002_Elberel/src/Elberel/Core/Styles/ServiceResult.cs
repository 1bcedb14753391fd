/*
 * Carries the outcome of an operation: a success flag, a list of error messages that is empty on
 * success and, in the generic form, a value. Instances come from the static factories, and the
 * generic factories hide the base ones so they return the typed result.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElbeRel.Core.Styles
{
    // =====================================================================
    //  ServiceResult — resultado de uma operação: sucesso ou lista de erros.
    // =====================================================================
    public class ServiceResult
    {
        public bool Success { get; protected set; }
        public IReadOnlyList<string> Errors { get; protected set; }

        /// <summary>
        /// Protected, so outside code gets instances only through Ok and Fail.
        /// </summary>
        protected ServiceResult() { }

        public static ServiceResult Ok() => new ServiceResult { Success = true, Errors = new List<string>() };

        /// <summary>
        /// Copies the errors into a new list; a null sequence makes ToList throw
        /// ArgumentNullException.
        /// </summary>
        public static ServiceResult Fail(IEnumerable<string> errors)
            => new ServiceResult { Success = false, Errors = errors.ToList() };

        public static ServiceResult Fail(string error)
            => Fail(new[] { error });
    }

    public class ServiceResult<T> : ServiceResult
    {
        public T Value { get; private set; }

        public static ServiceResult<T> Ok(T value) => new ServiceResult<T> { Success = true, Value = value, Errors = new List<string>() };
        /// <summary>
        /// Value stays default(T) on failure.
        /// </summary>
        public static new ServiceResult<T> Fail(IEnumerable<string> errors) => new ServiceResult<T> { Success = false, Errors = errors.ToList() };
        public static new ServiceResult<T> Fail(string error) => Fail(new[] { error });
    }
}
