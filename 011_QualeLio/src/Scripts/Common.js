// The client functions that the pages' code calls; CommonJS.ashx serves them to every page.
// Each opens its URL in a window of the name and features given, or in a new one.
function GenericPopup(url, name, features) { window.open(url, name, features); }
function OpenDiagnostic(url) { window.open(url); }
function BringUpHelp(url) { window.open(url); }
function BringUpAbout(url) { window.open(url); }
function BringUpWindow_SSVersion(url) { window.open(url); }
function openpopup(url) { window.open(url); }
function OpenMessage(url) { window.open(url); }
// A search box's Enter runs the page's search instead of submitting the form.
function EnterHandler(e, action) { if ((e.which || e.keyCode) != 13) return true; action(); return false; }
// An alert condition's second value shows for the comparisons that take two (between, outside).
function CheckCondition(list, span) { var v = document.getElementById(list).value; document.getElementById(span).style.display = v == 'Between' || v == 'Outside' ? '' : 'none'; }
// The page's title, as the calendar shows its range.
function ChangeInnerTitle(title) { document.title = title; }
