/*
 * Creates signed JSON Web Tokens for a user name. GenerateToken sets expiry to sixty minutes from
 * now and serializes the token that GenerateSecurityToken builds and signs with HMAC-SHA256.
 */
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;


namespace Dorsaria
{
    public class Token
    {
        public static string GenerateToken(string userName)
        {
            int expireMinutes = 60;

            // Local time; a token made at 14:00 expires at 15:00.
            var expire = DateTime.Now.AddMinutes(expireMinutes);
            var securityToken = GenerateSecurityToken(userName, expire);

            return (new JwtSecurityTokenHandler()).WriteToken(securityToken);
        }

        /// <summary>
        /// Генерира JWT token.
        /// </summary>
        /// <param name="UserName">Потребителско име.</param>
        /// <param name="expire">Время за валидност.</param>
        public static SecurityToken GenerateSecurityToken(string UserName, DateTime expire)
        {
            // Subject holds the user name; the token ID gets a new GUID per call, so two tokens
            // for one user differ.
            var claims = new Claim[]
            {
                new Claim(JwtRegisteredClaimNames.Sub, UserName),
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
            };

            // Anyone verifying these tokens must build the same key from the UTF-8 bytes of this
            // fixed string.
            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes("JWT_SIGNING_KEY_PLACEHOLDER"));
            var signingCredentials = new SigningCredentials(
                                        key, SecurityAlgorithms.HmacSha256);

            // The same string is passed as issuer and as audience.
            return new JwtSecurityToken(
                "example-issuer",
                "example-issuer",
                claims,
                expires: expire,
                signingCredentials: signingCredentials);
        }


    }
}
