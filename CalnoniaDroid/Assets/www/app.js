// Shared helpers for the detail and route pages: events to C# go through MTApp.fireEvent(name, id).
function fire(name, id) { if (window.MTApp) MTApp.fireEvent(name, String(id == null ? 0 : id)); }
function $(id) { return document.getElementById(id); }
function setText(id, t) { $(id).textContent = t == null ? '' : t; }
function setHtml(id, h) { $(id).innerHTML = h == null ? '' : h; }
function setImg(id, path, name) {
	var el = $(id);
	if (name) { el.src = path + name; el.className = ''; } else el.className = 'hidden';
}
function applyLabels(l) {
	if (!l) return;
	var els = document.querySelectorAll('[data-label]');
	for (var i = 0; i < els.length; i++) { var k = els[i].getAttribute('data-label'); if (l[k]) els[i].textContent = l[k]; }
}
// Quiz question (QuizQuestion): its question, answer_1..answer_3 as buttons, correct_answer the number of the right one.
function showQuestion(q) {
	if (!q) return;
	var answers = [q.answer_1, q.answer_2, q.answer_3], h = '<b>' + esc(q.question) + '</b><br/>';
	for (var i = 0; i < answers.length; i++) if (answers[i]) h += '<button onclick="answer(' + (i + 1) + ')">' + esc(answers[i]) + '</button><br/>';
	h += '<span id="quizResult"></span>';
	window.quiz = q;
	setHtml('question', h);
	$('question').className = 'box';
}
function answer(n) {
	setText('quizResult', quiz.correct_answer == n ? 'Correct!' : 'Not quite, try again.');
}
function esc(s) { var d = document.createElement('div'); d.textContent = s == null ? '' : s; return d.innerHTML; }
// Audio buttons fire play<Kind>Audio / stop<Kind>Audio with the item id when the item has audio.
function showAudio(audio, kind, id) {
	if (!audio) return;
	$('audio').className = '';
	$('play').onclick = function () { fire('play' + kind + 'Audio', id); };
	$('stop').onclick = function () { fire('stop' + kind + 'Audio', id); };
}
