/*
 * Fetches a development's local area through IService's Get method.
 */
using BraviLor.Scripts.Models.LocalArea;

namespace BraviLor.Scripts.Services
{
    public interface IGetLocalAreaService : IService<LocalArea>
    {
    }
}
