using FenroDor.Dto;

namespace FenroDor.Services
{
    public interface IAdminRepository
    {
        int RestartFenleBexApp();
        int StopFenleBexApp();
        int StartFenleBexApp();
    }
}
