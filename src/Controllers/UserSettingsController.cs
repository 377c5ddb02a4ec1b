/*
 * Handles user settings, app settings and user lookups under fenlebex/api/UserSettings, passing
 * all work to the injected settings repository. PostSettings must validate before it updates.
 * ValidateSettings returns a flag and a code, and only a passing flag lets UpdateSettings run.
 * PostAppSettings updates without a validation step. The user endpoints return the repository
 * result with 200, and the single-user lookups use POST with an id in the body.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Cors;
using FenroDor.Dto;
using FenroDor.Services;

namespace FenroDor.Controllers
{
    //  major API - 'fenlebex/api'
    [Route("fenlebex/api/[controller]")]
    [ApiController]
    public class UserSettingsController : Controller
    {
        //  user settings operations repository
        private readonly IUserSettingsRepository mISettingsRepository;

        public UserSettingsController(IUserSettingsRepository settingsRepository)
        {
            mISettingsRepository = settingsRepository;
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpPost]
        [ProducesResponseType(400)]
        [ProducesResponseType(422)]
        public IActionResult PostSettings([FromBody] UserSettingsDto settingsDto)
        {
            // A null body gives 400 with whatever ModelState already holds; no message is added
            // here.
            if(settingsDto == null)
            {
                return BadRequest(ModelState);
            }

            //  validate the incoming user setttings before proceeding...
            var (isSettingsVal, valResCode) = mISettingsRepository.ValidateSettings(settingsDto);
            // When the flag is false, UpdateSettings is not called, so settings that fail
            // validation never reach it, and valResCode goes into the 422 message.
            if(!isSettingsVal)
            {
                ModelState.AddModelError("", string.Format("Settings validation failed with Code - {0}",
                    valResCode));
                return StatusCode(422, ModelState);
            }

            //  try to make updates in user settings
            var settingsUpdRes = mISettingsRepository.UpdateSettings(settingsDto);

            // The update result is not inspected, so whatever it reports comes back with 200.
            return Ok(settingsUpdRes);
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpPost("appsettings")]
        [ProducesResponseType(400)]
        public IActionResult PostAppSettings([FromBody] AppSettingsDto appSettingsDto)
        {
            if (appSettingsDto == null)
            {
                return BadRequest(ModelState);
            }

            //  get the updated user settings
            var appUpdRes = mISettingsRepository.UpdateAppSettings(appSettingsDto);
            // As with PostSettings, the repository result is returned with 200 unexamined.
            return Ok(appUpdRes);
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpGet("userdata/users")]
        [ProducesResponseType(200)]
        public IActionResult GetUsers()
        {
            var usersRes = mISettingsRepository.GetUsers();
            return Ok(usersRes);
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpPost("userdata/user")]
        [ProducesResponseType(200)]
        public IActionResult GetUser([FromBody] UserGetDto userIDDto)
        {
            // Only the Id from the body is passed on, and the lookup result goes back with 200
            // whatever it contains.
            var userRes = mISettingsRepository.GetUser(userIDDto.Id);
            return Ok(userRes);
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpPost("userdata/user/apps")]
        [ProducesResponseType(200)]
        public IActionResult GetUserApps([FromBody] UserGetDto userIDDto)
        {
            // Same pattern as GetUser, using the same body type to carry the id.
            var userAppsRes = mISettingsRepository.GetUserApps(userIDDto.Id);
            return Ok(userAppsRes);
        }

    }
}
