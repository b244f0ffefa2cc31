/*
 * Fetches a development's list of galleries through IService's Get.
 */
using System.Collections.Generic;
using BraviLor.Scripts.Models.Property;

namespace BraviLor.Scripts.Services
{
    public interface IGetGalleriesService : IService<List<Gallery>>
    {
    }
}
