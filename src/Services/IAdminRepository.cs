using FenroDor.Dto;

namespace FenroDor.Services
{
    /// <summary>
    /// Each method returns 0 on success and -1 on failure.
    /// </summary>
    public interface IAdminRepository
    {
        //  start fenlebex service app
        int StartFenleBexApp();

        //  stop fenlebex service app
        int StopFenleBexApp();

        //  restart fenlebex service app
        int RestartFenleBexApp();
    }
}
