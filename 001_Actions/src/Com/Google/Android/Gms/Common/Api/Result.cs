/*
 * Declares the result contract: any result reports its Status through getStatus.
 */
namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result 
    {
        Status getStatus();
    }
}
