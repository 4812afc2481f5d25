// Previous/Next from record to record: a click on a Details link in a <table data-toggle="/X/Toggle"
// data-facility-id=".." data-report-id=".."> posts the ids of the list's records to that address
// (BaseController.Toggle), which opens the record with the list behind it.
document.addEventListener('click', function (e) {
    var a = e.target.closest && e.target.closest('table[data-toggle] a');
    var m = a && /\/(Details)\/(\d+)/.exec(a.getAttribute('href'));
    if (!m) return;
    var table = a.closest('table[data-toggle]'), ids = [];
    table.querySelectorAll('a').forEach(function (l) {
        var r = /\/Details\/(\d+)/.exec(l.getAttribute('href'));
        if (r && ids.indexOf(r[1]) < 0) ids.push(r[1]);
    });
    var form = document.createElement('form'), fields = {
        actionType: m[1].toLowerCase(), selectedRecordId: m[2], filterVal: '',
        facilityId: table.getAttribute('data-facility-id'), reportId: table.getAttribute('data-report-id') || '0'
    };
    ids.forEach(function (id, i) { fields['recordId[' + i + ']'] = id; fields['records[' + i + '].RecordId'] = id; });
    form.method = 'post';
    form.action = table.getAttribute('data-toggle');
    Object.keys(fields).forEach(function (k) {
        var input = form.appendChild(document.createElement('input'));
        input.type = 'hidden'; input.name = k; input.value = fields[k];
    });
    document.body.appendChild(form);
    e.preventDefault();
    form.submit();
});
