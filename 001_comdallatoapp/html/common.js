// Shared by every page. Native(name, data) is the web view's bridge to the app: objects are sent
// as JSON text, everything else as plain text.
function send(name, data) { Native(name, data === undefined ? '' : typeof data === 'string' ? data : JSON.stringify(data)); }
function val(id) { return document.getElementById(id).value; }
function num(id) { return Number(val(id)); }
function log(name, args) {
  var line = document.createElement('pre');
  line.textContent = name + ': ' + Array.prototype.map.call(args, function (a) { return JSON.stringify(a, null, 1); }).join(', ');
  document.getElementById('out').appendChild(line);
}
// Functions the app calls: each shows what it is given.
function expose() {
  Array.prototype.forEach.call(arguments, function (name) { window[name] = function () { log(name, arguments); }; });
}
function goback() { history.back(); }
function on_actionsheet_item_selected(name) { log('selected', [name]); }
window.addEventListener('load', function () { send('document_loaded'); });
// Shows items one a line in the element id, each with a button per action:
// {button text: [callback, function (item) { return data; }]}.
function list(id, items, label, actions) {
  var box = document.getElementById(id);
  box.innerHTML = '';
  (items || []).forEach(function (item) {
    var row = document.createElement('div');
    row.textContent = label(item) + ' ';
    Object.keys(actions || {}).forEach(function (text) {
      var button = document.createElement('button');
      button.textContent = text;
      button.onclick = function () { send(actions[text][0], actions[text][1](item)); };
      row.appendChild(button);
    });
    box.appendChild(row);
  });
}
function id(item) { return String(item.id); }
// Chosen positions, each {JobId, JobName, JobTitle}, from the fields jobid, jobname and jobtitle.
var jobs = [];
function addJob() { jobs.push({ JobId: num('jobid'), JobName: val('jobname'), JobTitle: val('jobtitle') }); log('jobs', [jobs]); }
var jobFields = '<input id="jobid" placeholder="组别编号"> <input id="jobname" placeholder="组别"> ' +
  '<input id="jobtitle" placeholder="职位"> <button onclick="addJob()">添加职位</button>';
