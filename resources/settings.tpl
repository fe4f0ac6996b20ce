[Begin]
{contentBoxBegin}
{tabs}
{errorInfo}
{savedInfo}
<p>{infoRestart}</p>
[/]

[Account]
<table>
<tr><td>{labelAccount}</td><td><input type="text" name="username" value="{username}"></td></tr>
<tr><td>Password</td><td><input type="password" name="password" value="{password}"></td></tr>
<tr><td>Language</td><td>{languages}</td></tr>
</table>
<p><input type="submit" name="save" value="Save"></p>
[/]

[Download]
<p>Download folder: <input type="text" name="folder" value="{folder}" size="50"></p>
<p>{checkBoxDownloadNewsgroup}</p>
<p>{checkBoxDownloadGarnefen}</p>
<p>{checkBoxEnableSSL}</p>
<p>{checkBoxLimitSpeed} <input type="text" name="speedLimitValue" value="{speedLimitValue}" size="6"> {speedLimitUnit}</p>
<p>Connections: {comboConnections}</p>
<p><input type="submit" name="save" value="Save"></p>
[/]

[Chat]
<p>Nickname: <input type="text" name="nickname" value="{nickname}" maxlength="{nicknameLen}"></p>
<p>{checkBoxRegister}</p>
<p><input type="submit" name="save" value="Save"></p>
[/]

[Misc]
<p>Thumbnails per page: <input type="text" name="thumbsPerPage" value="{thumbsPerPage}" size="4"></p>
<p>{checkBoxRecycleBin}</p>
<p>{checkBoxFilterErotic}</p>
<p>{checkBoxDLWizardUnrar}</p>
<p>{checkBoxFlatrateOptional}</p>
<p><input type="submit" name="save" value="Save"></p>
[/]

[Proxyserver]
<table>
<tr><td>Type</td><td>{proxyserverType}</td></tr>
<tr><td>Server</td><td><input type="text" name="server" value="{server}"></td></tr>
<tr><td>Port</td><td><input type="text" name="port" value="{port}" size="6"></td></tr>
<tr><td>User name</td><td><input type="text" name="username" value="{username}"></td></tr>
<tr><td>Password</td><td><input type="password" name="password" value="{password}"></td></tr>
</table>
<p><input type="submit" name="save" value="Save"></p>
[/]

[Web]
<p>{enableServer}</p>
<p>Port: <input type="text" name="port" value="{port}" size="6"></p>
<p>{networkAccess}</p>
<p>Theme: {themeCombo}</p>
<p><input type="submit" name="save" value="Save"></p>
[/]

[Error]
<p class="error">{errorMsg}</p>
[/]

[SavedInfo]
<p class="saved">The settings have been saved.</p>
[/]

[End]
{contentBoxEnd}
[/]
