document.addEventListener("DOMContentLoaded", function () {
    document.getElementById("status").textContent = "Ready";
});
