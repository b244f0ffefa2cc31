/*
 * Fetches a development's settings through IService's single Get method.
 */
using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.Services
{
    public interface IGetDevelopmentSettingsService : IService<DevelopmentSettings>
    {
    }
}
