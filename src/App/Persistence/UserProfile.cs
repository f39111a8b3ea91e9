/*
 * Plain holder for a user's first name, last name and email.
 */
namespace App.Persistence
{
    internal class UserProfile
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
    }
}
