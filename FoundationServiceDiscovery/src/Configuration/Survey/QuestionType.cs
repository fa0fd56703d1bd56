/*
 * Lists the kinds of survey question; Radio is value zero, so it is the default.
 */
namespace Foundation.ServiceDiscovery.Configuration.Survey
{
    public enum QuestionType
    {
        Radio,
        Text
    }
}
