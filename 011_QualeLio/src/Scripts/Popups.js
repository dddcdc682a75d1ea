// The popup windows the pages' code opens (tasks, notes and calendar items open in popups by default):
// the functions the code names in its buttons, grid callbacks and the script a popup runs after saving.
function OpenNewMessage(url, width, height) {
	return window.open(url, '_blank', 'width=' + width + ',height=' + height + ',resizable=yes,scrollbars=yes');
}
function OpenUniqueNewMessage(url, width, height, name) {
	return window.open(url, 'item' + String(name).replace(/\W/g, ''), 'width=' + width + ',height=' + height + ',resizable=yes,scrollbars=yes');
}
// a popup calls this on the page that opened it once it saved: the list shows the item
function UpdateGrid() {
	window.location.href = window.location.href;
}
function DoubleClick(url) {
	if (/[?&]inpopup=true/i.test(url)) OpenNewMessage(url, 600, 500); else window.location.href = url;
}
function NavToLink(url) {
	window.open(url, '_blank');
}
function EnterHandler(e, action) {
	if ((e.which || e.keyCode) != 13) return true;
	action();
	return false;
}
// a link to a page meant for a popup (inpopup=true, as the lists' rows are in popup mode) opens as one
document.addEventListener('click', function (e) {
	var a = e.target.closest ? e.target.closest('a[href]') : null;
	if (a && /[?&]inpopup=true/i.test(a.getAttribute('href')) && !/^javascript:/i.test(a.getAttribute('href'))) {
		e.preventDefault();
		OpenNewMessage(a.href, 600, 500);
	}
});
