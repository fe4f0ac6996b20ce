[Main]
<p>Downloaded files are in the download folder.</p>
[/]
