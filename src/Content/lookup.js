// Autocomplete text boxes (Html.Autocomplete/AutocompleteFor): suggestions come from /Lookup/Get when
// data-autocomplete-type names an EPA code list (Epa...), else from /Lookup/GetCustomQuery with that query
// name and the page's facilityId (not its reportId: a nonzero reportId fails every query that does not declare
// :reportId, so pages with report-wide queries call GetCustomQuery themselves). The chosen code goes to the
// hidden field data-autocomplete-target; with selectOnly="True" only a suggested code is kept.
// SCC drop-downs: <select data-scc="sccLevelTwo" data-scc-parents="levelOneId" data-value="current">
// are filled from /Lookup/GetScc with the values of the parent selects (levelOne, levelTwo, levelThree).
document.addEventListener('DOMContentLoaded', function () {
    var page = new URLSearchParams(location.search);
    function get(url, params, then) {
        fetch(url + '?' + new URLSearchParams(params), { credentials: 'same-origin' })
            .then(function (r) { return r.json(); })
            .then(function (data) { then(data.List || []); });
    }
    document.querySelectorAll('input.autocomplete[data-autocomplete-type]').forEach(function (box) {
        var hidden = document.getElementById(box.getAttribute('data-autocomplete-target'));
        var type = box.getAttribute('data-autocomplete-type'), codes = {};
        var selectOnly = /^true$/i.test(box.getAttribute('selectOnly'));
        var list = box.parentNode.insertBefore(document.createElement('datalist'), box.nextSibling);
        list.id = box.id + '_list';
        box.setAttribute('list', list.id);
        box.setAttribute('autocomplete', 'off');
        box.addEventListener('input', function () {
            var text = box.value.trim();
            if (hidden) hidden.value = !selectOnly || codes[text] ? text : '';
            if (text.length < +(box.getAttribute('data-autocomplete-min-len') || 1)) return;
            var params = { type: type, query: text, size: box.getAttribute('data-autocomplete-size') || 10 };
            var url = '/Lookup/GetCustomQuery';
            if (/^Epa/.test(type)) {
                url = '/Lookup/Get';
                params.year = box.getAttribute('data-autocomplete-type-year') || 0;
            } else {
                params.facilityId = page.get('facilityId') || 0;
            }
            get(url, params, function (items) {
                list.innerHTML = '';
                items.forEach(function (item) {
                    codes[item.Code] = true;
                    var option = list.appendChild(document.createElement('option'));
                    option.value = item.Code;
                    option.label = item.Value || item.Code;
                });
            });
        });
    });
    document.querySelectorAll('select[data-scc]').forEach(function (select) {
        var parents = (select.getAttribute('data-scc-parents') || '').split(',').filter(Boolean)
            .map(function (id) { return document.getElementById(id); });
        function load() {
            var keep = select.value || select.getAttribute('data-value') || '';
            select.options.length = 0;
            select.add(new Option('', ''));
            if (parents.some(function (p) { return !p.value; })) return select.dispatchEvent(new Event('change'));
            var params = { type: select.getAttribute('data-scc'), year: select.getAttribute('data-scc-year') || 0 };
            ['levelOne', 'levelTwo', 'levelThree'].forEach(function (name, i) { if (parents[i]) params[name] = parents[i].value; });
            get('/Lookup/GetScc', params, function (items) {
                items.forEach(function (item) { select.add(new Option(item.Value, item.Code, false, item.Code === keep)); });
                select.dispatchEvent(new Event('change'));
            });
        }
        parents.forEach(function (p) { p.addEventListener('change', load); });
        load();
    });
});
