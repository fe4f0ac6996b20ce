[Main]
<div class="info">
<h2>{appName} {version}</h2>
<table>
<tr><td>Account</td><td>{accountStatus}</td></tr>
<tr><td>Received</td><td>{sizeReceived}</td></tr>
<tr><td>Progress</td><td>{progress} %</td></tr>
<tr><td>Left</td><td>{sizeLeft}</td></tr>
<tr><td>Speed</td><td>{speed}</td></tr>
<tr><td>Time left</td><td>{timeLeft}</td></tr>
</table>
<p><input type="text" name="q"> {category} <input type="submit" name="do_search" value="Search"></p>
</div>
[/]
