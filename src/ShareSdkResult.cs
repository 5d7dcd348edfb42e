/// <summary>
/// Outcome handed to share handlers; DoShare reports only Success or Fail.
/// </summary>
public enum ShareSdkResult
{
    None,
    Success,
    Cancel,
    Fail,
}
