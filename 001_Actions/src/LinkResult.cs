/// <summary>
/// Declares four link outcomes: Success as 0, then TokenInvalid, AlreadyExist and AlreadyLinked.
/// </summary>
public enum LinkResult
{
    Success,
    TokenInvalid,
    AlreadyExist,
    AlreadyLinked
}
