/*
 * Pairs a numeric result code with a message text, both supplied to the constructor.
 */
namespace TIM
{
    public class DoTIMResult
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public DoTIMResult(int code,string message)
        {
            this.Code = code;
            this.Message = message;
        }
    }
}
