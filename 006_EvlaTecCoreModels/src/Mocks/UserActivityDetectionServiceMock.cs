/*
 * Stands in for activity detection. It always reports UserActivityType.Still, and set, start and
 * stop do nothing, so SetCurrentActivityType never changes the reported activity.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.PlatformSpecific;

namespace EvlaTec.Core.Models.Mocks
{
    public class UserActivityDetectionServiceMock : IUserActivityDetectionService
    {
        public UserActivityDetectionServiceMock() { }

        public UserActivityType GetCurrentActivity()
        {
            return UserActivityType.Still;
        }

        public void SetCurrentActivityType(UserActivityType activityType)
        {
        }

        public void StartService()
        {
        }

        public void StopService()
        {
        }
    }
}
