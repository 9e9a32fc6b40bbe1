/// <summary>
/// Result code of the Samsung Mobile SDK calls: 0 is success, anything else a failure.
/// </summary>
public enum SmiResult
{
    Success = 0
}
