/*
 * Fetches a development's GDPR warning and consent texts through IService's Get.
 */
using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.Services
{
    public interface IGdprInfoService : IService<GdprInfo>
    {
    }
}
