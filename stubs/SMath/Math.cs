// Stand-in for SMath Studio's plug-in API (namespace SMath.Math). SMath Studio is the host program and
// can't be had here: this plain replacement holds only what the plug-in calls.
namespace SMath.Math
{
    public class Store
    {
    }
}
