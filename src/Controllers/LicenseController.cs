/*
 * Serves the registration id and activates a license through the injected license repository at
 * fenlebex/api/License. GetRegistrationID treats a null or empty id as failure and returns 500.
 * ActivateLicense first rejects a missing body or an empty RegistrationID or LicenseKey with 400,
 * before the repository is called. It then maps a zero result to 200 and any other code to 500.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Cors;
using FenroDor.Dto;
using FenroDor.Services;

namespace FenroDor.Controllers {
    //  major API - 'fenlebex/api'
    [Route("fenlebex/api/[controller]")]
    [ApiController]
    public class LicenseController : Controller {

        //  license operations repository
        private readonly ILicenseRepository mILicenseRepository;

        public LicenseController(ILicenseRepository licenseRepository)
        {
            mILicenseRepository = licenseRepository;
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpGet("getregistrationid")]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public IActionResult GetRegistrationID()
        {
            string registrationId = mILicenseRepository.GetRegistrationID();
            // A null or empty string is the only failure checked, so any other string, even
            // whitespace, is returned with 200.
            if (string.IsNullOrEmpty(registrationId))
            {
                ModelState.AddModelError("", "Retrieval of registration id failed!");
                return StatusCode(500, ModelState);
            }
            return Ok(registrationId);
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpPost("activatelicense")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public  IActionResult ActivateLicense([FromBody] LicenseInfoDto licenseInfoDto)
        {
            // The null check runs first so the field reads never touch a missing body.
            // Whitespace-only values are not empty, so they pass on to the repository.
            if(licenseInfoDto == null || string.IsNullOrEmpty(licenseInfoDto.RegistrationID) 
                || string.IsNullOrEmpty(licenseInfoDto.LicenseKey))
            {
                ModelState.AddModelError("", "Invalid/Empty license info sent!");
                return BadRequest(ModelState);
            }

            int resCode = mILicenseRepository.ActivateLicense(licenseInfoDto);
            // Zero means success; any other code from the repository becomes 500.
            if( resCode != 0)
            {
                ModelState.AddModelError("", "License activation failed!");
                return StatusCode(500, ModelState);
            }

            return Ok("License activation successful");
        }
    }
}
