/*
 * Checks the registration and login form fields one at a time and reports the first problem as a
 * VerificationResult whose ErrorMessage holds the text to show; every success result carries an
 * empty message.
 */
using System.Text.RegularExpressions;

namespace CybeLix.RenbeNor
{
    public static class Verification
    {
        /// <summary>
        /// 匹配手机号
        /// </summary>
        public static VerificationResult Phone(string loginUserPhone)
        {
            if (string.IsNullOrEmpty(loginUserPhone))
            {
                return new VerificationResult(false, "请输入手机号码");
            }

            // The pattern is anchored only at the start: one or more 1s, then one or more digits
            // from 3 to 9, then nine digits. So "13812345678" passes, and so does any longer
            // string that starts with such a number.
            if (!Regex.IsMatch(loginUserPhone, "^[1]+[3-9]+\\d{9}"))
            {
                return new VerificationResult(false, "请输入正确的手机号码");
            }

            return new VerificationResult(true);
        }

        /// <summary>
        /// 匹配验证码
        /// </summary>
        public static VerificationResult SmsCode(string smsCode)
        {
            if (string.IsNullOrEmpty(smsCode))
            {
                return new VerificationResult(false, "请输入验证码");
            }
            return new VerificationResult(true);
        }

        /// <summary>
        /// 密码长度验证
        /// </summary>
        public static VerificationResult Pwd(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return new VerificationResult(false, "请输入密码");
            }
            // Six characters is the shortest length accepted: "12345" fails and "123456" passes.
            if (password.Length < 6)
            {
                return new VerificationResult(false, "请输入长度大于6位的密码");
            }
            return new VerificationResult(true);
        }

        /// <summary>
        /// 第二次密码验证
        /// </summary>
        public static VerificationResult ComPwd(string password, string comUserPwd)
        {
            // The first password is checked again so that ComPwd alone reports its errors; the
            // comparison below is ordinal and case-sensitive.
            var dres = Pwd(password);
            if (!dres.IsSuccess)
            {
                return dres;
            }
            if (string.IsNullOrEmpty(comUserPwd))
            {
                return new VerificationResult(false, "请确认密码");
            }

            if (password != comUserPwd)
            {
                return new VerificationResult(false, "两次密码不一致");
            }

            return new VerificationResult(true);
        }

    }
    public class VerificationResult
    {
        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// The parameterless constructor leaves IsSuccess false and ErrorMessage null.
        /// </summary>
        public VerificationResult()
        {

        }

        public VerificationResult(bool res)
        {
            IsSuccess = res;
            ErrorMessage = "";
        }

        public VerificationResult(bool res, string error)
        {
            IsSuccess = res;
            ErrorMessage = error;
        }
    }
}
