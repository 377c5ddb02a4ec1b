/*
 * Exposes POST endpoints under fenlebex/api/Admin that start, stop and restart the app through the
 * injected admin repository. Each action calls one repository method and reads its integer result.
 * Zero counts as success and returns 200 with a fixed message. Any other value returns 500 with
 * the model-state error as the body.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Cors;
using FenroDor.Dto;
using FenroDor.Services;

namespace FenroDor.Controllers {
    //  major API - 'fenlebex/api'
    [Route("fenlebex/api/[controller]")]
    [ApiController]
    public class AdminController : Controller {
    
        //  admin operations repository
        private readonly IAdminRepository mIAdminRepository;

        /// <summary>
        /// The repository comes in through the constructor and is shared by all three actions; the
        /// controller keeps no other state.
        /// </summary>
        public AdminController(IAdminRepository adminRepository)
        {
            mIAdminRepository = adminRepository;
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpPost("startapp")]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public IActionResult StartApp()
        {
            int result = mIAdminRepository.StartFenleBexApp();
            // Any nonzero code counts as failure, negative or positive, so a return of -1 or 2
            // both give 500.
            if(result != 0 ) {
                // The empty key attaches the message to the model as a whole rather than to a
                // field.
                ModelState.AddModelError("", "Fenlebex app start failed!");
                return StatusCode(500, ModelState);
            }

            return Ok("Fenlebex app start successful");
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpPost("stopapp")]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public IActionResult StopApp()
        {
            int result = mIAdminRepository.StopFenleBexApp();
            // Same rule as StartApp: only zero is success.
            if(result != 0 ) {
                ModelState.AddModelError("", "Fenlebex app stop failed!");
                return StatusCode(500, ModelState);
            }

            return Ok("Fenlebex app stop successful");
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpPost("restartapp")]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public IActionResult RestartApp()
        {
            int result = mIAdminRepository.RestartFenleBexApp();
            // Same rule as StartApp: only zero is success.
            if(result != 0 ) {
                ModelState.AddModelError("", "Fenlebex app restart failed!");
                return StatusCode(500, ModelState);
            }

            return Ok("Fenlebex app restart successful");
        }
    }
}
