/*
 * Wraps a version check error or a plain message for display; the error-based constructor leaves
 * IsSuccess false, while the message constructor defaults it to true.
 */
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Shared;

namespace MileRex.ViewModels.ModelViewModels
{
    public class CheckVerErrorViewModel
    {
        readonly string _message;
        public CheckVerErrorViewModel(ICheckVerError checkVerError)
        {
            _message = checkVerError.GetMessage();
        }

        public CheckVerErrorViewModel(string message, bool isSuccess = true)
        {
            _message = message;
            IsSuccess = isSuccess;
        }

        public string Message => _message;

        public bool IsSuccess { get; }
    }
}
