[Wait]
<p>Loading the file list, please reload this page in a moment.</p>
[/]

[Empty]
<p>Nothing to download.</p>
[/]

[Main]
{list}
<p><input type="submit" name="start_download" value="Start download"></p>
[/]
