/*
 * Carries an integer result code with an optional message; the generic form also carries an
 * optional value-type payload.
 */
namespace Albevan.FFMPEG;

public struct HRESULT
{
    #region Fields
    private int _code;
    private string? _msg;
    #endregion

    #region Constructor

    public HRESULT(int code, string msg)
    {
        Code = code;
        Msg = msg;
    }

    /// <summary>
    /// Gives code 0 and a null message, the same as default(HRESULT).
    /// </summary>
    public HRESULT()
    {
        _msg = null;
        _code = 0;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The readonly getters let these be read on readonly instances without defensive copies.
    /// </summary>
    public int Code
    {
        readonly get => _code;
        set => _code = value;
    }
    public string? Msg
    {
        readonly get => _msg;
        set => _msg = value;
    }
    #endregion
}
/// <summary>
/// T is limited to structs, so T? is Nullable&lt;T&gt; and Data can be null.
/// </summary>
public struct HRESULT<T> where T : struct
{
    #region Constructor

    public HRESULT(int code, string msg, T? data)
    {
        Code = code;
        Msg = msg;
        Data = data;
    }

    #endregion

    #region Public Properties

    public int Code { get; set; }
    public string? Msg { get; set; }
    public T? Data { get; set; }

    #endregion
}
