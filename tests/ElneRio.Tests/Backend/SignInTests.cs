using Backend;
using Caliburn.Micro;
using ElneRio.Tests.Plugin;
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Authentication;

namespace ElneRio.Tests.Backend;

[Collection(BackendCollection.Name)]
public class SignInTests(BackendFixture backend)
{
    [Fact]
    public async Task Password_sign_in_is_kept_for_the_next_start_until_sign_out_revokes_it()
    {
        using (var firstStart = backend.Start())
        {
            // As AuthenticateViewModel: data center first, then e-mail and password, then user info.
            var loginService = firstStart.GetRequiredService<ILoginService>();
            loginService.SetUserDataCenter("production");
            // Any exception type is accepted; the check is that the failed attempt leaves
            // CurrentUser inactive before the right password is tried.
            Assert.ThrowsAny<Exception>(() => loginService.Login(BackendStore.UserLogin, "wrong password"));
            Assert.False(loginService.CurrentUser.IsActive);

            loginService.Login(BackendStore.UserLogin, BackendStore.UserPassword);
            await loginService.GetUserInfo();

            Assert.True(loginService.CurrentUser.IsActive);
            Assert.Equal(BackendStore.UserId, loginService.CurrentUser.FcUserId);
            Assert.Equal("Alex", loginService.CurrentUser.FirstName);
        }

        using var nextStart = backend.Start();
        var login = nextStart.GetRequiredService<ILoginService>();
        await login.AutoLogin();

        Assert.True(login.CurrentUser.IsActive);
        Assert.Equal(BackendStore.UserId, login.CurrentUser.FcUserId);
        var refreshToken = login.CurrentUser.RefreshToken;
        Assert.True(backend.Store.RefreshTokens.ContainsKey(refreshToken));

        login.Logout();
        await login.AutoLogin();

        Assert.False(backend.Store.RefreshTokens.ContainsKey(refreshToken));
        Assert.False(login.CurrentUser.IsActive);
    }

    [Fact]
    public void A_password_sign_in_that_cannot_reach_the_server_shows_the_sign_in_error_and_lets_the_user_try_again()
    {
        // The plug-in starts on a port from LoginServiceTests.FreePort, with no server started on
        // it, so the sign-in cannot connect.
        PluginStart.Start($"http://127.0.0.1:{BusinessLogic.LoginServiceTests.FreePort()}");
        var dialog = IoC.Get<AuthenticateViewModel>();
        dialog.Initialize();
        dialog.Email = BackendStore.UserLogin;
        // The dialog is put straight into state 2 with e-mail and password filled; after NextPanel
        // fails it must be in state 9 titled Sign-in error, and AfterError must take it to state
        // 1.
        dialog.DialogState = 2;
        dialog.Password = BackendStore.UserPassword;

        dialog.NextPanel();

        Assert.Equal((9, "Sign-in error"), (dialog.DialogState, dialog.ErrorTitle));
        dialog.AfterError();
        Assert.Equal(1, dialog.DialogState);
    }
}
