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
// Ctrl+Shift+S (the pages with a search row hook it to the document's key downs) shows the search row and puts
// the cursor in its search box (txtSearchString in the SPH placeholder).
function DetectSearch(e) { e = e || window.event; if (!e.ctrlKey || !e.shiftKey || (e.which || e.keyCode) != 83) return true; document.getElementById('ctl00_SearchRow').style.display = ''; document.getElementById('ctl00_SPH_txtSearchString').focus(); return false; }
// The calendar's Add to Outlook (Main/Calendar/frmOverview): the popup that adds the calendar of that type, name,
// owner and friendly name.
function OpenPopup(type, name, owner, calname) { GenericPopup('../frmPopupAddToOutlook.aspx?type=' + encodeURIComponent(type) + '&name=' + encodeURIComponent(name) + '&shareowner=' + encodeURIComponent(owner) + '&calname=' + encodeURIComponent(calname), 'AddToOutlook', 'width=450,height=250,resizable=no,scrollbars=no,status=no,toolbar=no'); }
// A folder's (or feed's) entry in the main page's sidebar (id "fl"/"rss" + hash) shows the html, normal or bold; one
// the sidebar lacks (a folder added since) has the main page list the section again; a page outside it sets nothing.
function ChangeFolderList(id, html) { var e = top.document.getElementById(id); if (e) { e.innerHTML = html; e.style.fontWeight = 'normal'; } else if (top.UpdateSection) top.UpdateSection('reload'); }
function ChangeFolderListBold(id, html) { var e = top.document.getElementById(id); if (e) { e.innerHTML = html; e.style.fontWeight = 'bold'; } else if (top.UpdateSection) top.UpdateSection('reload'); }
