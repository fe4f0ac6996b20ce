[Main]
{contentBoxBegin}
{info}
<input type="hidden" name="r" value="{r}">
<p>User name: <input type="text" name="username"></p>
<p>Password: <input type="password" name="password"></p>
<p><input type="submit" name="login" value="Login"></p>
{contentBoxEnd}
[/]

[Failed]
<p class="error">Login failed: wrong user name or password.</p>
[/]
