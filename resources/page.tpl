[Header]
<!DOCTYPE html>
{htmlTag}
<head>
<meta http-equiv="Content-Type" content="text/html; charset=UTF-8">
<title>{WindowTitle}</title>
<link rel="stylesheet" type="text/css" href="/res/{themeID}/web.css">
{headerRSS}
<script type="text/javascript">
var f = null;
function doCmd(cmd) { f.cmd.value = cmd; f.submit(); }
function count(list) { return list == null ? 0 : (list.length === undefined ? 1 : list.length); }
function box(list, i) { return list.length === undefined ? list : list.item(i); }
function checkAll(list) { for (var i = 0; i < count(list); i++) box(list, i).checked = true; }
function checkRange(list) { var first = -1; var last = -1; for (var i = 0; i < count(list); i++) if (box(list, i).checked) { if (first < 0) first = i; last = i; } for (var i = first + 1; i < last; i++) box(list, i).checked = true; }
</script>
</head>
<body onload="f = document.forms.f;">
{Navigation}
<h1>{PageTitle}</h1>
{Toolbar}
<form name="f" method="post" action="">
<input type="hidden" name="cmd" value="">
[/]

[Footer]
</form>
</body>
</html>
[/]

[ContentBoxBegin]
<div class="box">
[/]

[ContentBoxEnd]
</div>
[/]

[ContentBoxFiller]
<div class="filler"></div>
[/]
