/*
 * Contract for user accounts: looking users up, signing them in and out, registering them,
 * changing passwords, and hashing text to password or MD5 form. Sign-up takes a concrete
 * WorkContext, while the other context-taking operations accept any IContext.
 */
namespace Rhythm
{
    public interface IMembershipService
    {
        void ChangePassword(IContext wc, UserChangePasswordEvent @event);

        User GetAnonymousUser();

        User GetUserById(string id);

        User GetUserByUsername(string username);

        User SignIn(IContext wc, ByAccountUserSignInCommand command);

        User SignIn(IContext wc, ByDirectUserSignInCommand command);

        void SignOut(IContext wc);

        User SignUp<TInput>(WorkContext wc, UserSignUpCommandBase<TInput> @event);

        string EncryptPassword(string cleartextPassword);

        string EncryptMd5(string text);
    }
}
